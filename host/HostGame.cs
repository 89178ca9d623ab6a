using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	// Does the engine's part for the game: boots scene 0, runs frames, feeds the player's input, tells what the screen shows.
	public static class HostGame
	{
		static readonly string[] areas = { "left", "right", "jump", "throw", "interact" };
		static readonly List<Action> atFrameStart = new List<Action>();

		public static bool Quit { get { return Engine.quitRequested; } }

		public static void Boot(string saveFolder, int width, int height, Action<string> log)
		{
			Engine.Reset();
			// 50 frames a second, one physics step (fixedDeltaTime 0.02) in each, so no frame's input misses the physics messages.
			Engine.frameTime = 0.02f;
			Engine.SetLog(log);
			Engine.persistentDataPath = saveFolder;
			Screen.SetResolution(width, height, false);
			Engine.FrameStart = () => { foreach (Action a in atFrameStart) a(); atFrameStart.Clear(); };
			Scenes.Register();
			Application.LoadLevel(0);
			// Unity shows the boot scene, then GameManager loads the spawn world system's scene.
			for (int i = 0; i < 600 && (Application.loadedLevel == 0 || GameManager.Instance.IsLoadingInProgress()); i++)
				Engine.Frame();
			Frames(30);
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count && !Quit; i++)
				Engine.Frame();
		}

		// Applies one input line; returns an error text, or null when it was applied.
		public static string Apply(string line)
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Length > w[0].Length ? line.Substring(w[0].Length + 1) : "";
			switch (w[0])
			{
				case "press":
				case "release":
				case "tap":
					int area = Array.IndexOf(areas, w.Length > 1 ? w[1] : "");
					if (area < 0) return "touch areas: " + string.Join(", ", areas);
					GameObject target = UIManager.Instance.touchArea[area].gameObject;
					if (!target.activeInHierarchy) return w[1] + " area is hidden";
					Vector2 at = Vector2.zero;
					if (w[0] != "release") atFrameStart.Add(() => UIInput.PointerDown(target, at, area));
					if (w[0] == "tap") Engine.Frame();
					if (w[0] != "press") atFrameStart.Add(() => UIInput.PointerUp(target, at, area));
					Engine.Frame();
					return null;
				case "key":
					// Keys joined by '+' are held together, e.g. key LeftControl+Z.
					var keys = new List<KeyCode>();
					foreach (string name in (w.Length > 1 ? w[1] : "").Split('+'))
					{
						KeyCode key;
						if (!Enum.TryParse(name, true, out key)) return "key <KeyCode>[+<KeyCode>...]";
						keys.Add(key);
					}
					atFrameStart.Add(() => keys.ForEach(k => Input.SetKey(k, true)));
					Engine.Frame();
					atFrameStart.Add(() => keys.ForEach(k => Input.SetKey(k, false)));
					Engine.Frame();
					return null;
				case "click":
					Vector3 p = Point(w, 1);
					atFrameStart.Add(() => Input.SetMouse(p, 0, true));
					Engine.Frame();
					atFrameStart.Add(() => Input.SetMouse(p, 0, false));
					Engine.Frame();
					return null;
				case "drag":
					Vector3 from = Point(w, 1), to = Point(w, 3);
					int steps = w.Length > 5 ? int.Parse(w[5]) : 10;
					for (int i = 0; i <= steps; i++)
					{
						Vector3 q = Vector3.Lerp(from, to, i / (float)steps);
						atFrameStart.Add(() => Input.SetMouse(q, 0, true));
						Engine.Frame();
					}
					atFrameStart.Add(() => Input.SetMouse(to, 0, false));
					Engine.Frame();
					return null;
				case "scroll":
					float d = float.Parse(w[1], CultureInfo.InvariantCulture);
					atFrameStart.Add(() => Input.SetScroll(d));
					Engine.Frame();
					atFrameStart.Add(() => Input.SetScroll(0f));
					Engine.Frame();
					return null;
				case "button":
					GameObject button = FindActive(rest);
					if (button == null) return "no button named " + rest;
					atFrameStart.Add(() => UIInput.Click(button));
					Engine.Frame();
					return null;
				case "type":
				case "typing":
					atFrameStart.Add(() => { UIInput.Type(rest); if (w[0] == "type") UIInput.Submit(); });
					Engine.Frame();
					return null;
				case "wait":
					string n = w.Length > 1 ? w[1] : "1";
					if (n.EndsWith("s")) Frames(Mathf.CeilToInt(float.Parse(n.TrimEnd('s'), CultureInfo.InvariantCulture) / Engine.frameTime));
					else Frames(int.Parse(n));
					return null;
				case "show":
					return null;
				case "quit":
					Application.Quit();
					return null;
			}
			return "unknown input: " + w[0] + " (press|release|tap <area>, key <KeyCode>, click x y, drag x1 y1 x2 y2 [frames], scroll d, button <name>, type <text>, typing <text>, wait N|Ns, show, quit)";
		}

		static Vector3 Point(string[] w, int i)
		{
			return new Vector3(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture), 0f);
		}

		public static GameObject FindActive(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		// What the screen would show, in one line.
		public static string Status()
		{
			var s = new StringBuilder();
			s.Append("scene=").Append(string.Join("+", Scenes.Loaded()));
			if (Time.timeScale == 0f) s.Append(" paused");
			GameManager gm = GameManager.Instance;
			PlayerControl player = gm != null ? gm.player : null;
			if (player != null)
			{
				Transform t = player.transform;
				s.Append(" player=").Append(V(t.position)).Append(' ').Append(player.state).Append(player.IsFacingRight() ? " right" : " left");
				s.Append(" parent=").Append(t.parent != null ? t.parent.name : "-");
				// The fly gauge while jetpack time is used up.
				if (player.flyGauge != null && player.flyGauge.fillAmount < 1f)
					s.Append(" fly=").Append(player.flyGauge.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
			}
			UIManager ui = UIManager.Instance;
			if (ui != null)
			{
				s.Append(" bubbles=").Append(ui.bubbles.text).Append(" lives=").Append(ui.lives.text);
				// The counts behind the HUD, PlayerHealth.health and GameManager.life.
				if (player != null) s.Append(" (health=").Append(player.GetComponent<PlayerHealth>().health).Append(" life=").Append(gm.life).Append(')');
				s.Append(" stars=").Append(ui.stars.Count(r => r.gameObject.activeSelf));
				var open = UnityEngine.Object.FindObjectsOfType<UIPanel>().Where(p => p.State == UIPanel.UIState.Active && p.gameObject.activeInHierarchy).Select(p => p.name);
				s.Append(" panels=[").Append(string.Join(",", open)).Append(']');
				UITouchArea[] a = ui.touchArea;
				s.Append(" areas=[").Append(string.Join(",", a.Select(x => x.gameObject.activeInHierarchy ? x.TouchActionId.ToString() : "-"))).Append(']');
			}
			if (gm != null && gm.lander != null)
			{
				GameObject pilot = gm.lander.GetExternalControled();
				s.Append(" lander=").Append(V(gm.lander.transform.position)).Append(" pilot=").Append(pilot != null ? pilot.name : "-");
				// Where the lander rests ("on" its ground's name, or flying) and its tilt in degrees from the
				// nearest planet's up (+ = leaning left).
				Transform lt = gm.lander.transform;
				World near = UnityEngine.Object.FindObjectsOfType<World>().OrderBy(w => (w.transform.position - lt.position).sqrMagnitude).FirstOrDefault();
				Vector2 up = near != null ? ((Vector2)(lt.position - near.transform.position)).normalized : Vector2.up;
				float tilt = Mathf.Atan2(up.x * lt.up.y - up.y * lt.up.x, Vector2.Dot(up, lt.up)) * Mathf.Rad2Deg;
				s.Append(lt.parent != null ? " on=" + lt.parent.name : " flying").Append(" tilt=").Append(Mathf.RoundToInt(tilt));
			}
			// The console while open, with the commands its suggestion slots show for the typed text.
			if (GConsole.Instance != null && GConsole.Instance.uGUI != null && GConsole.Instance.uGUI.gameObject.activeInHierarchy)
				s.Append(" console:[").Append(string.Join(",", GConsole.Instance.uGUI.suggestions.Where(x => x.gameObject.activeSelf && x.consoleItem.Raw != null).Select(x => x.consoleItem.Raw))).Append(']');
			// The home planet's flowered cells and achievement, the system's stars, plants, spawner, bombs.
			s.Append(Scenes.PlanetStatus());
			// Star pickups still waiting in the loaded scenes (a collected one stays gone in later runs).
			s.Append(" starPickups=").Append(UnityEngine.Object.FindObjectsOfType<StarPickup>().Length);
			// Each enemy's archetype:state@angle and the buddy's, from Scenes.Enemies.cs.
			s.Append(Scenes.EnemiesStatus());
			// Camera position and field of view, nearest parallax layer, player's shadow, from Scenes.Scenery.cs.
			s.Append(Scenes.CameraStatus());
			// Live projectiles (+ the enemy a bubble holds) and the objects the two pools keep, from Scenes.Throwing.cs.
			s.Append(Scenes.ThrowingStatus());
			// The runtime level editor's state in the edit scene, from Scenes.Editor.cs.
			s.Append(Scenes.EditorStatus());
			// The home system's cutscene, ready, playing or done, from Scenes.Intro.cs.
			s.Append(Scenes.IntroStatus());
			// The current world system and its offset, target, the map's constellations, from Scenes.Universe.cs.
			s.Append(Scenes.UniverseStatus());
			// Switches, floating and falling bodies, movers, from Scenes.Mechanics.cs.
			s.Append(Scenes.MechanicsStatus());
			return s.ToString();
		}

		public static string V(Vector3 v)
		{
			return "(" + F(v.x) + "," + F(v.y) + ")";
		}

		public static string F(float v)
		{
			return v.ToString("0.0", CultureInfo.InvariantCulture);
		}
	}
}
