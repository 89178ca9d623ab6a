using UnityEngine;
using static Host.Build;

namespace Host
{
	// Intro: the one-time cutscene in the home system at 270°. The kitten (a buddy cat) walks by its home
	// there; the trigger floats 5 above the ground (the player flies up into it, so runs round the planet pass under
	// it). The cutscene takes the kitten over, swaps the game world for the animated one (an asteroid falls in), moves
	// the camera along its curves on unscaled time while the game is paused, and at its end shows the crater and hides
	// the animated world. Its played flag is saved: a later start shows the crater at once, the spawn at 84°.
	public static partial class Scenes
	{
		static partial void FurnishIntro(WorldScene ws)
		{
			if (ws.index != 1) return;
			GameObject intro = Obj("CinematicIntro", ws.root);
			// The animated world: shown only while the cutscene runs.
			GameObject worldAnim = Obj("IntroWorldAnim", intro.transform);
			Vector2 sky = Surface(270f, 10f);
			Add<SpriteRenderer>(Obj("Asteroid", worldAnim.transform, sky.x, sky.y), r => r.sprite = Sprite());
			worldAnim.SetActive(false);
			// The game world before the cutscene: the kitten's home, its bed (which the animation uses too), the trigger.
			GameObject worldGame = Obj("IntroWorldGame", intro.transform);
			GameObject home = Stand("KittenHome", worldGame.transform, Surface(276f, 0.5f), 276f);
			Add<SpriteRenderer>(home, r => r.sprite = Sprite());
			GameObject bed = Stand("KittenBed", worldGame.transform, Surface(264f, 0.2f), 264f);
			Add<SpriteRenderer>(bed, r => r.sprite = Sprite());
			GameObject meteors = Obj("Meteors", intro.transform, sky.x, sky.y);
			meteors.AddComponent<ParticleSystem>();
			meteors.SetActive(false);
			GameObject crater = Stand("Crater", intro.transform, Surface(270f), 270f);
			Add<SpriteRenderer>(crater, r => r.sprite = Sprite());
			crater.SetActive(false);
			// The kitten: a buddy cat walking a short line by its home (266°-274°).
			BuddyControl kitten = Buddy("Kitten", worldGame.transform, 266f, 274f, 1f, 40f);
			// Where the player and the lander start once the intro has played.
			GameObject playerSpawn = Stand("PlayerSpawnAfterIntro", intro.transform, Surface(84f, 0.6f), 84f);
			GameObject landerSpawn = Stand("LanderSpawnAfterIntro", intro.transform, Surface(70f, 0.62f), 70f);

			// The cutscene's animation (about 4 s, on unscaled time): halfway it puts the lander back at its spawn.
			var clip = new AnimatorController { defaultState = "Intro" };
			clip.AddState("Intro", 4f, false).Event(0.5f, "ResetLanderPosition");
			Add<Animator>(intro, a => { a.runtimeAnimatorController = clip; a.updateMode = AnimatorUpdateMode.UnscaledTime; a.enabled = false; });
			var cinematic = Add<CinematicIntro>(intro, c =>
			{
				c.cameraModifier = new CameraModifierValue { fieldOfView = 15f, distance = 100f, trackTarget = kitten.transform, blendTime = 1f, unscaledTime = true };
				c.cameraFovAnim = new AnimationCurve(new Keyframe(0f, 15f), new Keyframe(3f, 30f), new Keyframe(7f, 20f));
				c.cameraDistanceAnim = new AnimationCurve(new Keyframe(0f, 100f), new Keyframe(3f, 150f), new Keyframe(7f, 120f));
				c.kitten = kitten.transform;
				c.worldGame = worldGame.transform;
				c.worldAnim = worldAnim.transform;
				c.worldAnimChilds = new[] { bed.transform };
				c.extraAnims = new[] { meteors.transform };
				c.activateOnFinish = new[] { crater.transform };
				c.deactivateOnFinish = new[] { worldAnim.transform, meteors.transform };
				c.spawnPoints = new[] { playerSpawn.transform, landerSpawn.transform };
			});
			ws.Save(intro, ObjectUniqueID.SerializableFlags.None);

			// The trigger: a zone floating 5 above the ground at 270°; the player entering it plays the intro.
			Trigger zone = Zone("IntroTrigger", worldGame.transform, Surface(270f, 5f), 2f);
			Add<Rigidbody2D>(zone.gameObject, r => { r.isKinematic = true; r.gravityScale = 0f; });
			zone.playerEnter.AddListener(_ => cinematic.Play());
		}

		// For the status line: the intro's state (ready, playing, done) where there is one.
		public static string IntroStatus()
		{
			CinematicIntro intro = Object.FindObjectOfType<CinematicIntro>();
			if (intro == null) return "";
			bool played = (bool)Get(intro, "cinematicPlayed");
			return " intro=" + (!played ? "ready" : intro.worldAnim.gameObject.activeSelf ? "playing" : "done");
		}
	}
}
