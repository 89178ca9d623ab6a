namespace TypeReferences
{
	/// <summary>
	/// Class grouping options.
	/// </summary>
	public enum ClassGrouping
	{
		None,
		ByNamespace,
		/// <summary>
		/// Groups by namespace like ByNamespace, but without nesting.
		/// </summary>
		ByNamespaceFlat,
		ByAddComponentMenu
	}
}
