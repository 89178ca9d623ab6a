using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	// The game's scenes, built in code in place of Unity's scene files (build index order).
	public static partial class Scenes
	{
		public const int Player = 8, Enemies = 9, Projectiles = 10, Terrain = 12, LocalGravityLayer = 13, Lander = 15, Map = 21;
		public static readonly string[] names = { "Preload", "WorldSystem1", "WorldSystem2", "InsidePipe1", "EditLevel" };

		public static void Register()
		{
			LayerMask.SetLayerName(Player, "Player");
			LayerMask.SetLayerName(Enemies, "Enemies");
			LayerMask.SetLayerName(Terrain, "Ground");
			LayerMask.SetLayerName(LocalGravityLayer, "LocalGravity");
			// The project's collision matrix: the player walks through the lander's body (boarding and leaving happen inside it).
			LayerMask.SetLayerName(Lander, "Lander");
			Physics2D.IgnoreLayerCollision(Player, Lander);
			// Rockets blow up on what they meet, not on the gravity zones they fly in.
			Physics2D.IgnoreLayerCollision(Rockets, LocalGravityLayer);
			Resources.Register("Main", AudioBank());
			Engine.RegisterScene(names[0], Boot);
			Engine.RegisterScene(names[1], () => WorldSystem(names[1], 1));
			Engine.RegisterScene(names[2], () => WorldSystem(names[2], 2));
			Engine.RegisterScene(names[3], Inside);
			Engine.RegisterScene(names[4], EditLevel);
		}

		// The sound bank asset: each event the scripts play, with a blank clip (there is no sound device).
		static AudioEventBank AudioBank()
		{
			string[] events = { "1DOWN", "1UP", "ALARM", "BOUNCE", "CAT", "COLLECT", "DEATH", "FOOTSTEP", "JETPACK", "JUMP", "JUMPLAND", "LANDER", "POP", "SPAWN", "TELEPORT",
				"AFRAID_CAT", "STAR_COLLECT", "CATERPILLAR_ATTACK", "SLUG_MOVE", "SLUG_ATTACK", "CHAMELEON_IDLE", "SPIDER_MOVE", "SPIDER_FALL" };
			var bank = ScriptableObject.CreateInstance<AudioEventBank>();
			bank.name = "Main";
			bank.AudioEvents = events.Select(e => new AudioEvent { name = e, clips = new[] { AudioClip.Create(e, 22050, 1, 44100, false) }, loop = e == "JETPACK" || e == "LANDER" || e.EndsWith("_MOVE") }).ToList();
			return bank;
		}

		public static IEnumerable<string> Loaded()
		{
			return Object.FindObjectsOfType<SceneController>().Where(c => !c.dontDestroyOnLoad).Select(c => c.scene);
		}

		// Build index 0: the persistent objects, then GameManager loads the spawn world system.
		static void Boot()
		{
			GameObject root = Obj("Preload");
			var preload = Add<SceneController>(root, c => { c.scene = names[0]; c.dontDestroyOnLoad = true; c.teleportPipes = new TeleportPipe[0]; });
			Obj("SaveManager", root.transform).AddComponent<SaveManager>();
			Obj("MessengerManager", root.transform).AddComponent<MessengerManager>();
			Obj("GameplaySettings", root.transform).AddComponent<GameplaySettings>();
			Obj("InputManager", root.transform).AddComponent<InputManager>();
			// The UI's EventSystem lives with the persistent UI, so a touch held over a load is released where it was pressed.
			Obj("EventSystem", root.transform).AddComponent<UnityEngine.EventSystems.EventSystem>();
			Obj("WorldManager", root.transform).AddComponent<WorldManager>();
			GameObject audio = Obj("AudioManager", root.transform);
			audio.AddComponent<AudioManager>();
			Add<AudioBankMounter>(audio, m => m.BanksToMount.Add("Main"));
			Add<AdsManager>(Obj("AdsManager", root.transform), a =>
			{
				a.onAdsFinished = new AdsManager.AdsFinishedvent();
				a.onAdsSkipped = new AdsManager.AdsSkippedvent();
				a.onAdsFailed = new AdsManager.AdsFinishedvent();
			});
			Pools(root.transform);
			// P toggles the game's pause.
			Obj("Pauser", root.transform).AddComponent<Pauser>();

			PlayerControl player = MakePlayer(root.transform);
			LanderControl lander = MakeLander(root.transform);
			UIManager ui = MakeUI(root.transform);
			Camera background = Add<Camera>(Obj("BackgroundCamera", root.transform, 0f, 0f), c => c.fieldOfView = 60f);
			background.gameObject.AddComponent<BackgroundCamera>();
			GameObject cam = Obj("MainCamera", root.transform, 0f, 0f, "MainCamera");
			cam.transform.position = new Vector3(0f, 0f, -100f);
			Camera main = Add<Camera>(cam, c => c.fieldOfView = 15f);
			Add<CameraControl>(cam, c => { c.defaultModifier = new CameraModifierValue(); c.backgroundCamera = background; });
			MakeConsole(ui.transform);

			GameObject gmObject = Obj("GameManager", root.transform);
			ObjectUniqueID gmId = Id(gmObject, Guid(0, 1), ObjectUniqueID.SerializableFlags.None);
			var gm = Add<GameManager>(gmObject, g =>
			{
				g.player = player;
				g.lander = lander;
				g.mainCamera = main;
				g.backgroundCamera = background;
				// The screen fade the loads and the map wait on (no art: its triggers only).
				g.transition = UIObj("Transition", ui.transform).AddComponent<Animator>();
				g.cameraModifierUniverseMap = new CameraModifierValue { fieldOfView = 10f, distance = 10000f, trackMode = CameraModifierValue.TrackMode.None, blendTime = 1f, unscaledTime = true };
				g.sceneInfos = new SceneInfoMap();
				for (int i = 0; i < names.Length; i++)
					g.sceneInfos.Add(names[i], new SceneInfo { sceneBuildId = i });
			});
			UniverseManager universe = MakeUniverse(gmObject);
			var saved = new List<ObjectUniqueID> { gmId };
			for (int i = 0; i < universe.constellations.Length; i++)
				saved.Add(Id(universe.constellations[i].gameObject, Guid(0, 10 + i), ObjectUniqueID.SerializableFlags.None));
			preload.savedObjects = saved.ToArray();
		}

		static void Pools(Transform parent)
		{
			BubblePickup pickup = Bubble(Prefab("BubblePickup"), Animations.Pop(true), 1);
			Add<ObjectPoolManager>(Obj("ObjectPoolManager", parent), m =>
			{
				m.bubblePickupPool = new BubblePickupPool { prefab = pickup, initialSize = 8 };
				m.healthBubblePool = new ProjectilePool { prefab = MakeProjectile("HealthBubble", true), initialSize = 4 };
			});
		}

		// A bubble projectile. Its solid circle bounces on the ground and hits enemies (the body's gravity scale is
		// folded into the Projectile's own pull); a trigger child on the bubble-collider layer lets the player pick a
		// settled bubble up again. It pops through its Animator, whose last frame calls Destroyer.DestroyGameObject:
		// back into its pool, or destroyed when no pool made it.
		public static Projectile MakeProjectile(string name, bool health = false)
		{
			GameObject go = Prefab(name, "Bullet", Projectiles);
			Add<CircleCollider2D>(go, c => c.radius = 0.4f);
			Add<Rigidbody2D>(go, r => { r.gravityScale = 1f; r.drag = 0.2f; r.freezeRotation = true; });
			Add<SpriteRenderer>(go, r => r.sprite = Sprite());
			Add<Animator>(go, a => { a.runtimeAnimatorController = Animations.Pop(true); a.enabled = false; });
			Add<BubblePickup>(go, b => { b.healthBonus = health ? 5 : 1; b.canMerge = false; });
			var p = Add<Projectile>(go, x => { x.projectileType = Projectile.ProjectileType.Bubble; x.reboundCount = 3; x.destroyDelay = 3f; });
			go.AddComponent<Destroyer>();
			Add<CircleCollider2D>(Obj("PickupTrigger", go.transform, 0f, 0f, null, BubbleColliders), c => { c.radius = 0.5f; c.isTrigger = true; });
			return p;
		}

		static PlayerControl MakePlayer(Transform parent)
		{
			GameObject go = Obj("Player", parent, 0f, 30f, "Player", Player);
			Material[] materials = { Material("PlayerDefault"), Material("PlayerGhost") };
			Add<Rigidbody2D>(go, r => { r.gravityScale = 0f; r.mass = 1f; r.freezeRotation = true; });
			var body = Add<CircleCollider2D>(go, c => { c.radius = 0.5f; c.offset = new Vector2(0f, 0.5f); });
			Add<BoxCollider2D>(go, c => { c.size = new Vector2(0.8f, 1.2f); c.offset = new Vector2(0f, 0.9f); });
			Add<CircleCollider2D>(go, c => { c.radius = 1f; c.offset = new Vector2(0f, 0.8f); c.isTrigger = true; });
			Add<PlayerHealth>(go);
			// The bomb count a BombPickup raises.
			go.AddComponent<LayBombs>();
			Obj("groundCheck", go.transform, 0f, -0.1f);
			GameObject trail = Obj("trail", go.transform);
			trail.AddComponent<ParticleSystem>();
			trail.AddComponent<ParticlesController>();
			GameObject jetpack = Obj("jetpackTrail", go.transform);
			var jetpackTrail = jetpack.AddComponent<ParticleSystem>();
			GameObject art = Obj("Art", go.transform);
			Add<SpriteRenderer>(art, r => { r.sharedMaterial = materials[0]; r.sprite = Sprite(); });
			Add<Animator>(art, a => a.runtimeAnimatorController = Animations.Player());
			art.AddComponent<AnimEventListener>();
			// The fly gauge: a world-space bar over the player, the jetpack time left.
			GameObject gauge = Obj("FlyGauge", go.transform, 0f, 2f);
			Add<RectTransform>(gauge, r => r.sizeDelta = new Vector2(1f, 0.15f));
			Add<Canvas>(gauge, c => c.renderMode = RenderMode.WorldSpace);
			Image flyGauge = Add<Image>(gauge, i => { i.sprite = Sprite(); i.raycastTarget = false; });
			// The shadow cast along the player's gravity; sparkles drawn to its middle.
			Shadow(go);
			GameObject sparkles = Obj("Sparkles", go.transform, 0f, 2f);
			var sparkleSystem = Add<ParticleSystem>(sparkles, p => { p.startSpeed = 0.5f; p.startLifetime = 2f; p.emissionRate = 5f; });
			Add<ParticlesAttractor>(Obj("Attractor", go.transform, 0f, 0.8f), a => { a.pSys = sparkleSystem; a.attractionTime = 0.3f; a.attraction = 3f; a.worldSpaceParticles = true; });
			// The Gun hangs on the player's root (Flip mirrors its x, the Art turns on its own), its
			// muzzle clear of the body colliders so a thrown bubble does not push the player.
			GameObject gun = Obj("Gun", go.transform, 0.9f, 0.9f);
			Add<Gun>(gun, g => { g.rocket = MakeProjectile("BubbleProjectile").GetComponent<Rigidbody2D>(); g.audioEvent = "POP"; });
			return Add<PlayerControl>(go, p =>
			{
				p.bodyColliders = new Collider2D[] { body };
				p.materials = materials;
				p.jetpackTrail = jetpackTrail;
				// Jetpack thrust by upward speed: lifts from rest, holds about 8 up.
				p.jetPackForceBySpeed = AnimationCurve.Linear(0f, 100f, 10f, 40f);
				p.flyGauge = flyGauge;
			});
		}

		static LanderControl MakeLander(Transform parent)
		{
			GameObject go = Obj("Lander", parent, 6f, 30f, "LunarLander", Lander);
			// Angular drag and inertiaFactor (below) let a side thruster turn it some 20° in 2/3 s and Land level it without spinning.
			Add<Rigidbody2D>(go, r => { r.gravityScale = 0f; r.mass = 2f; r.angularDrag = 4f; });
			var body = Add<CircleCollider2D>(go, c => { c.radius = 1.2f; c.offset = new Vector2(0f, 1.2f); });
			Obj("groundCheck", go.transform, 0f, -0.1f);
			Obj("trail", go.transform).AddComponent<ParticleSystem>();
			Add<SpriteRenderer>(Obj("Art", go.transform), r => r.sprite = Sprite());
			var lander = Add<LanderControl>(go, l =>
			{
				l.bodyColliders = new Collider2D[] { body };
				l.inertiaFactor = 5f;
				l.throttleForceBySpeed = Curve(1f, 0.5f);
			});
			lander.cameraModifier = new CameraModifierValue { fieldOfView = 20f, distance = 150f, trackTarget = go.transform, blendTime = 1f };
			Shadow(go);
			Trigger door = Zone("Door", go.transform, new Vector2(0f, 1f), 2.5f);
			Add<Rigidbody2D>(door.gameObject, r => { r.isKinematic = true; r.gravityScale = 0f; });
			door.playerStay.AddListener(lander.RequestControl);
			return lander;
		}

		// A shadow cast along the owner's gravity.
		static void Shadow(GameObject owner)
		{
			GameObject shadow = Obj("Shadow", owner.transform);
			Add<SpriteRenderer>(shadow, r => { r.sprite = Sprite(); r.color = new Color(0f, 0f, 0f, 0.5f); });
			Add<Shadow2D>(shadow, s => s.ownerObject = owner.transform);
		}

		static UIPanel Panel(string name, Transform parent, bool active, UIPanel.UISide side = UIPanel.UISide.Top)
		{
			GameObject go = Obj(name, parent);
			Add<RectTransform>(go, r => r.sizeDelta = new Vector2(400f, 300f));
			return Add<UIPanel>(go, p =>
			{
				p.stateAtStart = active ? UIPanel.UIState.Active : UIPanel.UIState.Inactive;
				p.side = side;
				p.OnShow = new UIPanelEvent();
				p.OnHide = new UIPanelEvent();
			});
		}

		static Text Label(string name, Transform parent, string text)
		{
			return Add<Text>(UIObj(name, parent), t => t.text = text);
		}

		static UIButton Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
		{
			GameObject go = UIObj(name, parent);
			Image image = Add<Image>(go, i => i.sprite = Sprite());
			return Add<UIButton>(go, b =>
			{
				b.targetGraphic = image;
				b.additionalGraphics = new UIButton.UIButtonGraphic[0];
				b.onClick.AddListener(onClick);
			});
		}

		static UITouchAction[] Actions(params UITouchAction.TouchActionId[] ids)
		{
			return ids.Select(id => new UITouchAction { actionId = id, defaultSprite = Sprite(), pressedSprite = Sprite() }).ToArray();
		}

		static UIManager MakeUI(Transform parent)
		{
			GameObject go = UIObj("UI", parent);
			go.AddComponent<Canvas>();
			var ui = go.AddComponent<UIManager>();
			ui.bubbles = Label("Bubbles", go.transform, "0");
			ui.lives = Label("Lives", go.transform, "0");
			ui.stars = new RectTransform[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject star = Obj("Star" + i, go.transform);
				ui.stars[i] = star.AddComponent<RectTransform>();
				Add<Image>(star, im => im.sprite = Sprite());
				star.SetActive(false);
			}
			ui.inputPanel = Panel("InputPanel", go.transform, true, UIPanel.UISide.Bottom);
			ui.touchArea = new UITouchArea[5];
			string[] areaNames = { "TouchLeft", "TouchRight", "TouchJump", "TouchThrow", "TouchInteract" };
			UITouchAction[][] actions =
			{
				Actions(UITouchAction.TouchActionId.None),
				Actions(UITouchAction.TouchActionId.None),
				Actions(UITouchAction.TouchActionId.Jump, UITouchAction.TouchActionId.TakeOff),
				Actions(UITouchAction.TouchActionId.ThrowBubble, UITouchAction.TouchActionId.Land),
				Actions(UITouchAction.TouchActionId.Interact, UITouchAction.TouchActionId.EnterPipe, UITouchAction.TouchActionId.EnterLander, UITouchAction.TouchActionId.ExitLander, UITouchAction.TouchActionId.Satellite),
			};
			for (int i = 0; i < 5; i++)
			{
				GameObject area = UIObj(areaNames[i], ui.inputPanel.transform);
				Add<Image>(area, im => im.sprite = Sprite());
				ui.touchArea[i] = i == 4 ? area.AddComponent<UITouchInteract>() : area.AddComponent<UITouchArea>();
				ui.touchArea[i].touchActions = actions[i];
				if (i == 4) area.SetActive(false);
			}
			ui.blockInputPanel = Panel("BlockInputPanel", go.transform, false);
			ui.tutorialPanel = Panel("TutorialPanel", go.transform, false);
			ui.landerTutorialPanel = Panel("LanderTutorialPanel", go.transform, false);
			ui.satelliteTutorialPanel = Panel("SatelliteTutorialPanel", go.transform, false);
			ui.satellitePanel = Panel("SatellitePanel", go.transform, false);
			ui.pausePanel = Panel("PausePanel", go.transform, false);
			ui.radarPanel = Panel("RadarPanel", go.transform, false, UIPanel.UISide.Right);
			ui.adsPanel = Panel("AdsPanel", go.transform, false);
			ui.gameOverPanel = Panel("GameOverPanel", go.transform, false);
			ui.mapPanel = Panel("MapPanel", go.transform, true, UIPanel.UISide.Right);
			foreach (UIPanel p in new[] { ui.tutorialPanel, ui.landerTutorialPanel, ui.satelliteTutorialPanel, ui.satellitePanel, ui.pausePanel })
			{
				UIPanel panel = p;
				Button(p.name.Replace("Panel", "Close"), p.transform, () => panel.Activate(false));
			}
			// Game over's button starts the game anew.
			Button("GameOverClose", ui.gameOverPanel.transform, () => GameManager.Instance.ResetGame());
			// The pause button's icon sinks and swaps while pressed; the pause panel's sound toggle
			// swaps its on/off sprites.
			UIButton pause = Button("PauseButton", ui.inputPanel.transform, () => ui.OpenPanel("Pause"));
			GameObject icon = UIObj("Icon", pause.transform);
			pause.additionalGraphics = new[] { new UIButton.UIButtonGraphic { targetGraphic = Add<Image>(icon, i => i.sprite = Sprite()), pressedSprite = Sprite(), pressedOffset = new Vector2(0f, -4f) } };
			GameObject sound = UIObj("SoundToggle", ui.pausePanel.transform);
			Image soundImage = Add<Image>(sound, i => i.sprite = Sprite());
			Toggle soundToggle = Add<Toggle>(sound, t => { t.targetGraphic = soundImage; t.isOn = true; });
			Add<UIToggle>(sound, t =>
			{
				t.targetToggle = soundToggle;
				t.toggleSprites = new[] { new UIToggle.UIToggleGraphic { defaultSprite = soundImage.sprite, pressedSprite = Sprite() }, new UIToggle.UIToggleGraphic { defaultSprite = Sprite(), pressedSprite = Sprite() } };
			});
			Button("MapButton", ui.mapPanel.transform, () => GameManager.Instance.OpenUniverseMap());
			GameObject ads = Button("AdsButton", ui.adsPanel.transform, () => { }).gameObject;
			Add<UnityAdsButton>(ads, a =>
			{
				a.zoneId = "rewardedVideo";
				a.onAdsFinished = new UnityAdsButton.AdsFinishedvent();
				a.onAdsFailed = new UnityAdsButton.AdsFinishedvent();
				a.onAdsFinished.AddListener(() => GameManager.Instance.player.GetComponent<PlayerHealth>().AddHealth(20));
				// The reward is reported to analytics.
				a.onAdsFinished.AddListener(() => AdsManager.Instance.AnalyticsEvent("RewardedVideo"));
			});
			ui.newMap = Obj("NewMap", ui.mapPanel.transform);
			ui.newMap.SetActive(false);
			// The HUD font drawn unfiltered; the radar's sweep turning while the panel shows.
			ui.bubbles.font = new Font("PixelFont");
			ui.bubbles.gameObject.AddComponent<FontFilterModePoint>();
			GameObject radarView = UIObj("RadarView", ui.radarPanel.transform);
			GameObject sweep = UIObj("RadarSweep", radarView.transform);
			Add<Radar>(ui.radarPanel.gameObject, r => { r.rawImage = radarView.AddComponent<RawImage>(); r.sweepImage = Add<Image>(sweep, i => i.sprite = Sprite()); r.sweepSpeed = 90f; });
			GameObject poi = Obj("RadarPOI", ui.radarPanel.transform);
			ui.radarPOI = Add<PointOfInterest>(poi, p => p.universeTransform = Obj("POIMarker", poi.transform).transform);
			return ui;
		}

		static void MakeConsole(Transform parent)
		{
			GameObject root = Obj("Console");
			root.transform.SetParent(parent, false);
			var console = root.AddComponent<GConsole>();
			root.AddComponent<GConsoleLoad>();
			root.AddComponent<GConsoleQuit>();
			root.AddComponent<GConsoleReset>();
			root.AddComponent<GConsoleSettings>();
			GameObject view = UIObj("ConsoleView", root.transform);
			Text output = Label("Output", view.transform, "");
			GameObject field = UIObj("ConsoleInput", view.transform);
			Text text = Label("Text", field.transform, "");
			Add<InputField>(field, f => f.textComponent = text);
			field.AddComponent<GConsoleuGUIInput>();
			var slots = new GConsoleuGUISuggestion[4];
			for (int i = 0; i < slots.Length; i++)
			{
				GameObject slot = UIObj("Suggestion" + i, field.transform);
				Label("Text", slot.transform, "");
				slots[i] = slot.AddComponent<GConsoleuGUISuggestion>();
			}
			var gui = view.AddComponent<GConsoleuGUI>();
			gui.input = field.GetComponent<InputField>();
			gui.output = output;
			gui.suggestions = slots;
			console.uGUI = gui;
			view.SetActive(false);
		}

		// Two constellations on the map, drawn by the background camera while the map is open. Map units:
		// the first (detected) holds WorldSystem1 at (0,0) and WorldSystem2 at (12,0) — scaleFactor 0.1, so 120 world units
		// apart; the second, far right, holds WorldSystem3 (no scene of its own: it reuses WorldSystem1's). Constellation
		// scaleFactor 10 (= 1 / 0.1) sizes a constellation so a map unit spans 10 world units as the main camera sees them.
		static UniverseManager MakeUniverse(GameObject go)
		{
			const float scale = 0.1f;
			var constellations = new Constellation[2];
			Transform youAreHere = null, tuto = null;
			for (int c = 0; c < constellations.Length; c++)
			{
				GameObject cg = Obj("Constellation" + c, go.transform);
				var constellation = Add<Constellation>(cg, k => { k.position = new Vector2(c * 100f, 0f); k.detected = c == 0; k.scaleFactor = 1f / scale; });
				var systems = new List<WorldSystem>();
				for (int s = 0; s < (c == 0 ? 2 : 1); s++)
				{
					int index = c * 2 + s + 1;
					GameObject sg = Obj("WorldSystem" + index, cg.transform, s * 12f, 0f, null, Map);
					Add<CircleCollider2D>(sg, k => k.radius = 3f);
					Add<SpriteRenderer>(sg, r => r.sprite = Sprite());
					var stars = new GameObject[3];
					for (int i = 0; i < stars.Length; i++)
					{
						stars[i] = Obj("Star" + i, sg.transform, i - 1f, 1.5f);
						Add<SpriteRenderer>(stars[i], r => r.sprite = Sprite());
						stars[i].SetActive(false);
					}
					systems.Add(Add<WorldSystem>(sg, w =>
					{
						w.scene = names[index < 3 ? index : 1];
						w.position = new Vector2(s * 12f, 0f);
						w.starSprites = stars;
					}));
				}
				// The lines joining the constellation's systems.
				GameObject lines = Obj("Lines", cg.transform);
				Add<MeshFilter>(lines, f => f.sharedMesh = new Mesh());
				Add<MeshRenderer>(lines, r => r.sharedMaterial = Material("ConstellationLines"));
				constellation.worldSystems = systems.ToArray();
				constellations[c] = constellation;
				if (c == 0)
				{
					// The markers sit in map units under the first constellation (at the map's origin).
					youAreHere = Obj("YouAreHere", cg.transform).transform;
					Add<SpriteRenderer>(youAreHere.gameObject, r => r.sprite = Sprite());
					tuto = Obj("TutoTarget", cg.transform, 12f, 0f).transform;
					Add<SpriteRenderer>(tuto.gameObject, r => r.sprite = Sprite());
				}
				cg.SetActive(false);
			}
			GameObject comet = Prefab("Comet");
			// Acceleration 40 against friction 0.9 gives a top speed of some 17 units/s: it catches up with a cruising lander.
			Add<Comet>(comet, k => { k.trail = Add<TrailMeshRenderer>(comet, t => t.material = Material("CometTrail")); k.acceleration = 40f; });
			return Add<UniverseManager>(go, u =>
			{
				u.constellations = constellations;
				u.scaleFactor = scale;
				u.loadingDistance = 6f;
				u.cometPrefab = comet;
				u.youAreHere = youAreHere;
				u.pointOfInterestTuto = tuto;
			});
		}
	}
}
