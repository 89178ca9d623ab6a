/// <summary>
/// Immutable value holding a raw text, a colored form and a description; its string form is the
/// colored text, a space and tab, then the description.
/// </summary>
public struct GConsoleItem
{
    public GConsoleItem(string raw, string colored, string description)
        : this() {
            Raw = raw;
            Colored = colored;
            Description = description;
    }

    public string Raw { get; private set; }
    public string Colored { get; private set; }
    public string Description { get; private set; }

    public override string ToString() {
            return string.Format("{0} \t{1}", Colored, Description);
    }
    public static implicit operator string(GConsoleItem item) {
            return item.ToString();
    }
}
