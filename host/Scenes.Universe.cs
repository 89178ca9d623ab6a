using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// For the status line: the current world system and its universe position (the offset applied), "+additive" when
		// its scene came by an additive load, the target world system, comets about, and while the map is open its shown
		// constellations with their world systems' screen pixels (where a click picks them).
		public static string UniverseStatus()
		{
			UniverseManager u = UniverseManager.Instance;
			GameManager gm = GameManager.Instance;
			if (u == null || gm == null)
				return "";
			WorldSystem current = u.GetCurrentWorldSystem(), target = u.constellations[u.TargetConstellationId].worldSystems[u.TargetWorldSystemId];
			string s = " ws=" + (current != null ? current.name : "-") + "@" + HostGame.V(u.GetCurrentWorldSystemPosition()) + (gm.isLoadedLevelAdditive ? "+additive" : "");
			s += " target=" + target.name;
			int comets = Object.FindObjectsOfType<Comet>().Length;
			if (comets > 0)
				s += " comets=" + comets;
			if (gm.isUniverseMapOpen)
				s += " map=[" + string.Join(",", u.constellations.Where(c => c.gameObject.activeInHierarchy).Select(c => c.name + ":" + string.Join("+", c.worldSystems.Select(w => w.name + Pixel(gm.backgroundCamera.WorldToScreenPoint(w.transform.position)))))) + "]";
			return s;
		}

		static string Pixel(Vector3 p)
		{
			return "(" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ")";
		}
	}
}
