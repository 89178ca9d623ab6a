// Stand-in for the Unity engine: LayerMask (bit mask of layers; layer names registered by the host).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		int m_Mask;

		static LayerMask()
		{
			ResetNames();
		}

		internal static void ResetNames()
		{
			// Only the built-in layer names exist until the host calls SetLayerName; in Unity,
			// user layers come from the project's settings.
			for (int i = 0; i < 32; i++)
			{
				names[i] = "";
			}
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
		}

		public static void SetLayerName(int layer, string name)
		{
			names[layer] = name ?? "";
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			if (!string.IsNullOrEmpty(layerName))
			{
				for (int i = 0; i < 32; i++)
				{
					if (names[i] == layerName)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0)
				{
					mask |= 1 << l;
				}
			}
			return mask;
		}
	}
}
