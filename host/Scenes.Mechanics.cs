using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TypeReferences;
using UnityEngine;
using UnityEngine.Events;
using static Host.Build;

namespace Host
{
	// Mechanics: in the home system, on the ground from 340° to 12° (counter-clockwise): a gravity column
	// under a cap with a block (338°-344°) and its GravitySwitch (348°), a TriggerSwitch lighting a lamp (357°), a checkpoint (0°),
	// a sign (BasicInteract, 5°), a weight plate (WeightSwitch, 10°); a barrel in the water (28°); a pipe at 255° into
	// InsidePipe1. Above the ground, out of the way: an orbiting rock with a boulder slice (355°), a swarm (0°),
	// a rocket launcher (2°), a plank with two balls, one let through it into a drain (PhysicsController, Remover, 8°),
	// a firefly following the player and a beacon over the lander.
	public static partial class Scenes
	{
		public const int Rockets = 17;

		static partial void FurnishMechanics(WorldScene ws)
		{
			if (ws.index != 1) return;
			Transform root = ws.root, planet = ws.planet.transform;

			// The pipe: interact at its mouth carries the player down it and into the inside scene's pipe 0.
			TeleportPipe pipe = Pipe("TeleportPipe", root, ws.scene, Surface(255f), 255f);
			pipe.teleportToScene = new SceneController.SceneSpawnParam { scene = names[3], teleportPipeId = 0 };
			ws.scene.teleportPipes = new[] { pipe };

			// A column of its own gravity under a cap 7 up, pulling down until the switch turns it round (flipping the
			// controls too): the block in it falls to the cap.
			GameObject column = Stand("GravityColumn", planet, Surface(341f), 341f, null, LocalGravityLayer);
			Add<PolygonCollider2D>(column, c => { c.isTrigger = true; c.points = new[] { new Vector2(-1.2f, -1f), new Vector2(1.2f, -1f), new Vector2(1.2f, 7.5f), new Vector2(-1.2f, 7.5f) }; });
			var zone = Add<LocalGravity>(column, g => { g.priority = 1; g.gravity = Vector3.down; });
			GameObject cap = ws.Upright("ColumnCap", 341f, 7.2f);
			Add<BoxCollider2D>(cap, c => c.size = new Vector2(3f, 0.4f));
			Add<SpriteRenderer>(cap, r => r.sprite = Sprite());
			ws.Save(Body("Block", root, Surface(341f, 0.6f), 341f, new Vector2(0.8f, 0.8f), 1f));
			GameObject gravitySwitch = ws.Upright("GravitySwitch", 348f, 0.5f);
			Add<SpriteRenderer>(gravitySwitch, r => r.sprite = Sprite());
			var gs = Add<GravitySwitch>(gravitySwitch, s => s.gravitySwitchParams = new[] { new GravitySwitchParam { localGravity = zone, gravity = Vector3.up, flipInput = true } });
			// Only the switch's state is saved: restoring its flipped scale too would flip it back.
			ws.Save(gravitySwitch, ObjectUniqueID.SerializableFlags.None);
			Zone("GravitySwitchReach", root, Surface(348f, 0.8f), 0.4f).playerStay.AddListener(gs.RequestInteract);

			// A switch that lights a lamp, and the lamp.
			GameObject lamp = ws.Upright("Lamp", 357f, 3f);
			Add<SpriteRenderer>(lamp, r => r.sprite = Sprite());
			Add<Light>(lamp, l => { l.type = LightType.Point; l.color = new Color(1f, 0.9f, 0.5f); });
			lamp.SetActive(false);
			GameObject lampSwitch = ws.Upright("LampSwitch", 357f, 0.5f);
			Add<SpriteRenderer>(lampSwitch, r => r.sprite = Sprite());
			var ts = Add<TriggerSwitch>(lampSwitch, s => { s.toggleOn = new TriggerSwitch.ToggleSwitchOnEvent(); s.toggleOff = new TriggerSwitch.ToggleSwitchOffEvent(); });
			ts.toggleOn.AddListener(() => lamp.SetActive(true));
			ts.toggleOff.AddListener(() => lamp.SetActive(false));
			ws.Save(lampSwitch, ObjectUniqueID.SerializableFlags.None);
			Zone("LampSwitchReach", root, Surface(357f, 0.8f), 0.4f).playerStay.AddListener(ts.RequestInteract);

			Vector2 at = Surface(0f, 0.8f);
			GameObject checkpoint = Obj("Checkpoint", root, at.x, at.y);
			Add<CircleCollider2D>(checkpoint, c => { c.radius = 0.8f; c.isTrigger = true; });
			checkpoint.AddComponent<Checkpoint>();

			// A sign whose interact opens the tutorial panel; its zone tells when the player comes and goes.
			GameObject sign = ws.Upright("Sign", 5f, 0.5f);
			Add<SpriteRenderer>(sign, r => r.sprite = Sprite());
			var info = Add<BasicInteract>(sign, b => b.interactAction = BasicInteract.InteractAction.TutorialPlayer);
			Trigger signZone = Zone("SignReach", root, Surface(5f, 0.8f), 0.4f);
			signZone.playerStay.AddListener(info.RequestInteract);
			signZone.playerEnter.AddListener(_ => signZone.DebugLog("Sign: player in reach"));
			signZone.playerExit.AddListener(_ => signZone.DebugLog("Sign: player out of reach"));

			// A plate on a slider sunk into the ground (the WeightSwitch lets it through its parent, the planet), held up
			// by a spring: the player's weight pushes it down and lights the plate's light.
			GameObject plate = Stand("WeightPlate", planet, Surface(10f, 0.05f), 10f, "Ground", 14);
			Add<SpriteRenderer>(plate, r => r.sprite = Sprite());
			Add<BoxCollider2D>(plate, c => c.size = new Vector2(1.6f, 0.3f));
			Add<Rigidbody2D>(plate, r => { r.mass = 1f; r.gravityScale = 0f; r.freezeRotation = true; });
			var slider = Add<SliderJoint2D>(plate, j => { j.angle = 190f; j.useLimits = true; j.limits = new JointTranslationLimits2D { min = 0f, max = 0.3f }; });
			var spring = Add<SpringJoint2D>(plate, j => { j.connectedAnchor = Surface(10f, 3.05f); j.distance = 3f; j.frequency = 1f; j.dampingRatio = 0.5f; });
			GameObject plateLight = ws.Upright("PlateLight", 10f, 2f);
			Add<SpriteRenderer>(plateLight, r => r.sprite = Sprite());
			plateLight.SetActive(false);
			var weight = Add<WeightSwitch>(plate, w => { w.sliderJoint2D = slider; w.springJoint2D = spring; w.toggleOn = new WeightSwitch.ToggleSwitchOnEvent(); w.toggleOff = new WeightSwitch.ToggleSwitchOffEvent(); });
			weight.toggleOn.AddListener(() => plateLight.SetActive(true));
			weight.toggleOff.AddListener(() => plateLight.SetActive(false));

			// A barrel dropped into the water (15°-42°): it floats.
			// Heavy drag keeps it from sliding off the top of the water's dome.
			Body("Barrel", root, Surface(28.5f, 6f), 28.5f, new Vector2(1f, 1f), 1f).GetComponent<Rigidbody2D>().drag = 10f;

			// A rock orbiting in a tilted plane; the boulder under it is the slice of a sphere its depth cuts.
			Vector2 centre = Surface(355f, 11f);
			GameObject orbit = Obj("OrbitCentre", root, centre.x, centre.y);
			GameObject rock = Obj("Rock", root, centre.x + 3f, centre.y);
			Add<OrbitControl>(rock, o => { o.origin = orbit.transform; o.rotation = new Vector3(70f, 0f, 0f); o.originAngularSpeed = 60f; o.localAngularSpeed = new Vector3(0f, 0f, 45f); });
			GameObject boulder = Obj("Boulder", rock.transform);
			Add<SpriteRenderer>(boulder, r => r.sprite = Sprite());
			Add<CircleCollider2D>(boulder, c => c.radius = 1f);
			boulder.AddComponent<Boulder>();

			// A swarm of flies round a goal inside it.
			Vector2 swarmAt = Surface(0f, 11f);
			GameObject swarm = Obj("Swarm", root, swarmAt.x, swarmAt.y);
			GameObject goal = Obj("Goal", swarm.transform, 2f, 1f);
			GameObject fly = Prefab("Fly");
			Add<SpriteRenderer>(fly, r => r.sprite = Sprite());
			Add<Swarm>(swarm, s => { s.prefabs = new[] { fly.transform }; s.goal = goal.transform; s.spawn = 8; s.spawnDelay = 0.2f; s.radius = 3f; s.speed = 2f; s.acceleration = 6f; });

			// A launcher dropping a rocket every 3 s: it blows up on what it meets, its explosion clears itself away.
			GameObject explosion = Effect("Explosion", 0.5f);
			GameObject rocket = Prefab("Rocket", null, Rockets);
			Add<SpriteRenderer>(rocket, r => r.sprite = Sprite());
			Add<CircleCollider2D>(rocket, c => { c.radius = 0.3f; c.isTrigger = true; });
			Add<Rigidbody2D>(rocket, r => { r.mass = 0.2f; r.gravityScale = 1f; });
			rocket.AddComponent<GravityControl>();
			Add<Rocket>(rocket, r => r.explosion = explosion);
			GameObject launcher = ws.Upright("RocketLauncher", 2f, 7f);
			Add<Spawner>(launcher, s => { s.prefabs = new[] { rocket }; s.objectPoolType = new ClassTypeReference(); s.spawnMaxLimit = 1; s.spawnDelay = 1f; s.spawnTime = 3f; });

			// A plank with two balls over it; the PhysicsController lets one through into a drain.
			GameObject plank = ws.Upright("Plank", 8f, 9f);
			Add<BoxCollider2D>(plank, c => c.size = new Vector2(3f, 0.3f));
			Add<SpriteRenderer>(plank, r => r.sprite = Sprite());
			GameObject ball = Body("Ball", root, Surface(7f, 10.5f), 7f, Vector2.zero, 0.4f);
			GameObject ghost = Body("GhostBall", root, Surface(9f, 10.5f), 9f, Vector2.zero, 0.4f);
			Add<PhysicsController>(Obj("PhysicsController", root), p => p.ignoreCollisionPairs = new[] { new PhysicsController.IgnoreCollisionPair { collider1 = ghost.GetComponent<Collider2D>(), collider2 = plank.GetComponent<Collider2D>() } });
			GameObject drain = ws.Upright("Drain", 9f, 7f);
			Add<CircleCollider2D>(drain, c => { c.radius = 0.6f; c.isTrigger = true; });
			Add<Remover>(drain, r => r.splash = Effect("DrainSplash", 1f));

			// A firefly trailing the player, a beacon over the lander.
			Vector2 fireflyAt = Surface(90f, 3f);
			GameObject firefly = Obj("Firefly", root, fireflyAt.x, fireflyAt.y);
			Add<SpriteRenderer>(firefly, r => r.sprite = Sprite());
			Add<FollowPlayer>(firefly, f => { f.offset = new Vector3(0f, 2f, 0f); f.useMargin = true; f.xSmooth = 2f; f.ySmooth = 2f; f.maxXAndY = new Vector2(40f, 40f); f.minXAndY = new Vector2(-40f, -40f); });
			GameObject beacon = Obj("LanderBeacon", root);
			Add<SpriteRenderer>(beacon, r => r.sprite = Sprite());
			Add<FollowTransform>(beacon, f => { f.target = GameManager.Instance.lander.transform; f.localOffset = new Vector3(0f, 3.5f, 0f); });
		}

		// InsidePipe1 (build index 3): a small planet inside the pipe. Pipe 0 at 90° puts the player out and leads back to the
		// home system's pipe; the pipes at 65° and 115° hand the player to each other.
		static void Inside()
		{
			GameObject root = Obj(names[3]);
			var scene = Add<SceneController>(root, c => { c.scene = names[3]; c.landerAllowed = false; });
			scene.playerSpawnPoints = new[] { Obj("PlayerSpawn", root.transform, 0f, 20.6f).transform };
			scene.disablePoint = Obj("LanderPark", root.transform, 0f, -500f).transform;
			Planet("Cave", root.transform, 0f, 0f, Circle(20f, 32));
			TeleportPipe back = Pipe("ExitPipe", root.transform, scene, Vector2.up * 20f, 90f);
			back.teleportToScene = new SceneController.SceneSpawnParam { scene = names[1], teleportPipeId = 0 };
			TeleportPipe a = Pipe("PipeA", root.transform, scene, Surface(65f), 65f);
			TeleportPipe b = Pipe("PipeB", root.transform, scene, Surface(115f), 115f);
			a.teleportToPipe = b;
			b.teleportToPipe = a;
			scene.teleportPipes = new[] { back, a, b };
			scene.savedObjects = new ObjectUniqueID[0];
		}

		// A pipe standing on the ground at `at`: a trigger at its mouth asks it for control, its path runs from above the
		// mouth down into the ground (node ups along the way), its path mover carries the player upright.
		static TeleportPipe Pipe(string name, Transform parent, SceneController scene, Vector2 at, float degrees)
		{
			GameObject go = Stand(name, parent, at, degrees);
			Add<SpriteRenderer>(go, r => r.sprite = Sprite());
			GameObject path = Obj("Path", go.transform);
			var nodes = new List<Transform>();
			foreach (float y in new[] { 1f, -3f })
			{
				GameObject node = Obj("Node", path.transform, 0f, y);
				node.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
				nodes.Add(node.transform);
			}
			var spline = Add<Spline>(path, s => s.nodes = nodes);
			var mover = Add<FollowPath>(Obj("PathMover", go.transform, 0f, 1f), f => { f.spline = spline; f.duration = 1f; f.pathEnd = new UnityEvent(); });
			mover.enabled = false;
			var pipe = Add<TeleportPipe>(go, p =>
			{
				p.pathMover = mover;
				p.sceneController = scene;
				p.teleportToScene = new SceneController.SceneSpawnParam();
				p.enterPipe = new TeleportPipe.EnterPipeEvent();
				p.exitPipe = new TeleportPipe.ExitPipeEvent();
			});
			pipe.enterPipe.AddListener(() => Debug.Log(name + ": in"));
			pipe.exitPipe.AddListener(() => Debug.Log(name + ": out"));
			Zone("Mouth", go.transform, new Vector2(0f, 0.8f), 0.8f).playerStay.AddListener(pipe.RequestControl);
			return pipe;
		}

		// A loose body pulled by the gravity zones it is in: a box, or a ball when size is zero.
		static GameObject Body(string name, Transform parent, Vector2 at, float degrees, Vector2 size, float radius)
		{
			GameObject go = Stand(name, parent, at, degrees);
			Add<SpriteRenderer>(go, r => r.sprite = Sprite());
			if (size != Vector2.zero) Add<BoxCollider2D>(go, c => c.size = size);
			else Add<CircleCollider2D>(go, c => c.radius = radius);
			Add<Rigidbody2D>(go, r => { r.mass = 1f; r.gravityScale = 1f; r.drag = 0.5f; });
			go.AddComponent<GravityControl>();
			return go;
		}

		// An effect prefab: particles that clear themselves away `life` seconds after they appear.
		static GameObject Effect(string name, float life)
		{
			GameObject go = Prefab(name);
			go.AddComponent<ParticleSystem>();
			Add<Destroyer>(go, d => { d.destroyOnEnable = true; d.destroyDelay = life; });
			return go;
		}

		// For the status line: the switches (lamp, gravity column, weight plate), heights above the ground of the crate, the
		// barrel and the balls (x = drained), the water's middle wave, the boulder's slice radius, the swarm's flies and the
		// first one's place, live rockets and explosions, firefly and lander beacon.
		public static string MechanicsStatus()
		{
			GravitySwitch gs = Object.FindObjectOfType<GravitySwitch>();
			if (gs == null)
				return "";
			var s = new System.Text.StringBuilder(" mech=[");
			s.Append("lamp:").Append(On(HostGame.FindActive("Lamp") != null));
			s.Append(" grav:").Append(On(gs.gravitySwitchParams[0].localGravity.gravity.y > 0f));
			s.Append(" weight:").Append(On(HostGame.FindActive("PlateLight") != null));
			foreach (string name in new[] { "Block", "Barrel", "Ball", "GhostBall" })
			{
				GameObject go = HostGame.FindActive(name);
				s.Append(' ').Append(name.ToLowerInvariant()).Append('=').Append(go != null ? HostGame.F(go.transform.position.magnitude - 20f) : "x");
			}
			Wave wave = Object.FindObjectOfType<Wave>();
			if (wave != null)
			{
				Vector3[] v = wave.GetComponent<MeshFilter>().mesh.vertices;
				int mid = wave.numPoints / 2 * 3;
				s.Append(" wave=").Append(((v[mid + 1] - v[mid]).magnitude - wave.yOffset).ToString("0.00", CultureInfo.InvariantCulture));
			}
			Boulder boulder = Object.FindObjectOfType<Boulder>();
			if (boulder != null)
			{
				CircleCollider2D c = boulder.GetComponent<CircleCollider2D>();
				s.Append(" boulder=").Append(c.enabled ? c.radius.ToString("0.00", CultureInfo.InvariantCulture) : "off");
			}
			Swarm swarm = Object.FindObjectOfType<Swarm>();
			if (swarm != null && swarm.transform.childCount > 1)
				s.Append(" swarm=").Append(swarm.transform.childCount - 1).Append(HostGame.V(swarm.transform.GetChild(1).position));
			s.Append(" rockets=").Append(Object.FindObjectsOfType<Rocket>().Length).Append('/').Append(Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Explosion")));
			GameObject firefly = HostGame.FindActive("Firefly"), beacon = HostGame.FindActive("LanderBeacon");
			if (firefly != null) s.Append(" firefly=").Append(HostGame.V(firefly.transform.position));
			if (beacon != null) s.Append(" beacon=").Append(HostGame.V(beacon.transform.position));
			return s.Append(']').ToString();
		}

		static string On(bool on)
		{
			return on ? "on" : "off";
		}
	}
}
