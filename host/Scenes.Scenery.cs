using System.Linq;
using UnityEngine;
using static Host.Build;

namespace Host
{
	// Camera and scenery: a lookout zone that frames the sky, background layers, lights and the small
	// animated pieces of the picture.
	public static partial class Scenes
	{
		static partial void FurnishScenery(WorldScene ws)
		{
			Transform root = ws.root;
			GameManager gm = GameManager.Instance;

			// A lookout at 285° in the home system: walking into it frames a point in the sky and widens the view.
			if (ws.index == 1)
			{
				Trigger zone = Zone("LookoutZone", root, Surface(285f, 1f), 3f);
				Vector2 sky = Surface(285f, 12f);
				GameObject lookout = Obj("Lookout", root, sky.x, sky.y);
				Add<CameraTarget>(lookout, t =>
				{
					t.addCameraTarget = true;
					t.radius = 30f;
					t.addCameraModifier = true;
					t.cameraModifier = new CameraModifierValue { fieldOfView = 18f, distance = 110f, blendTime = 1f };
				});
				lookout.SetActive(false);
				zone.playerEnter.AddListener(_ => lookout.SetActive(true));
				zone.playerExit.AddListener(_ => lookout.SetActive(false));
			}

			// Far layers that lag behind the camera, the further the more.
			GameObject parallax = Obj("Parallax", root);
			var layers = new Transform[3];
			for (int i = 0; i < layers.Length; i++)
			{
				GameObject layer = Obj("Nebula" + i, parallax.transform, 10f * i - 10f, 5f * i);
				layer.transform.localPosition += new Vector3(0f, 0f, 50f * (i + 1));
				Add<SpriteRenderer>(layer, r => r.sprite = Sprite());
				layers[i] = layer.transform;
			}
			Add<BackgroundParallax>(parallax, p => { p.backgrounds = layers; p.parallaxScale = 0.5f; p.parallaxReductionFactor = 0.5f; p.smoothing = 8f; });

			// A 3x3 star field around the background camera, rebuilt as it crosses 40-unit cells.
			GameObject tileTemplate = Prefab("StarTile");
			Add<MeshFilter>(tileTemplate, f => f.sharedMesh = new Mesh());
			Add<MeshRenderer>(tileTemplate, r => r.sharedMaterial = Material("Stars"));
			Add<BackgroundTile>(Obj("StarField", root), t => { t.backgroundTemplate = tileTemplate; t.backgroundCamera = gm.backgroundCamera; t.backgroundOffset = new Vector3(40f, 40f, 300f); });

			// Lights: a directional light and the system's sun, a point light far out, both under the LightingManager
			// (it outlives the scene, so its lights go with it); the sun is drawn as a disc through the background camera.
			GameObject lighting = Obj("LightingManager", root);
			GameObject directional = Obj("DirectionalLight", lighting.transform);
			directional.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
			Light directionalLight = Add<Light>(directional, l => l.type = LightType.Directional);
			Light sunLight = Add<Light>(Obj("Sun", lighting.transform, 60f, 40f), l => { l.type = LightType.Point; l.color = new Color(1f, 0.9f, 0.7f); });
			Add<LightingManager>(lighting, m =>
			{
				m.defaultAmbientColor = new Color(0.3f, 0.3f, 0.4f);
				m.sunAmbientColor = new Color(0.8f, 0.7f, 0.5f);
				m.directionalSunLight = directionalLight;
				m.pointSunLight = sunLight;
				m.sunLightDistanceFactor = AnimationCurve.Linear(0f, 1f, 150f, 0f);
			});
			GameObject disc = Obj("SunDisc", root, 60f, 40f);
			Add<SpriteRenderer>(disc, r => r.sprite = Sprite());
			Add<BackgroundDisc>(disc, d => d.animationCurve = Curve(1f, 0.2f));

			// A scrolling plane of clouds behind the planet.
			GameObject clouds = Obj("CloudPlane", root, 0f, 0f);
			clouds.transform.localPosition = new Vector3(0f, 0f, 30f);
			clouds.transform.localScale = new Vector3(8f, 1f, 8f);
			Add<MeshFilter>(clouds, f => f.sharedMesh = new Mesh());
			Add<MeshRenderer>(clouds, r => r.sharedMaterial = Material("Clouds"));
			Add<AnimateTextureUVs>(clouds, a => a.scroll = new Vector2(0.05f, 0.01f));

			// A moon that grows in over the first seconds of the game and spins.
			Vector2 moonAt = Surface(ws.index == 1 ? 300f : 120f, 14f);
			GameObject moon = Obj("Moon", root, moonAt.x, moonAt.y);
			Add<SpriteRenderer>(moon, r => r.sprite = Sprite());
			Add<AnimateTransform>(moon, a =>
			{
				a.scaleAnimation = AnimationCurve.Linear(0f, 0.5f, 10f, 1f);
				a.rotateAnimation = new AnimationCurve();
				a.rotationSpeed = 30f;
				a.rotationAxis = Vector3.forward;
			});

			// An orbit ring drawn as one line mesh, sparks sorted in front, a pixelated render target,
			// a development marker placed on the background plane.
			GameObject orbit = Obj("OrbitLines", root);
			LineMeshRenderer lines = Add<LineMeshRenderer>(orbit, l => l.shader = Shader.Find("Unlit/Transparent"));
			AfterAwake(orbit, () => lines.AddPolyLine(Circle(30f, 48).ToList()));
			GameObject sparks = Obj("Sparks", root, Surface(60f, 3f).x, Surface(60f, 3f).y);
			sparks.AddComponent<ParticleSystem>();
			sparks.AddComponent<ParticleSystemRenderer>();
			Add<SetParticleSortingLayer>(sparks, s => s.sortingLayerName = "Foreground");
			Add<Pixelation>(Obj("Pixelation", root), p => p.renderTexture = new RenderTexture(256, 144, 16));
			GameObject marker = Obj("DebugMarker", root);
			Add<SpriteRenderer>(marker, r => r.sprite = Sprite());
			Add<DebugTest>(marker, d => { d.bgCamera = gm.backgroundCamera; d.position = new Vector3(0f, 60f, 0f); d.test = ws.index == 1 ? 0 : 1; });
		}

		// For the status line: the main camera's position and field of view, the nearest parallax layer, the player's shadow.
		public static string CameraStatus()
		{
			GameManager gm = GameManager.Instance;
			if (gm == null || gm.mainCamera == null)
				return "";
			Vector3 c = gm.mainCamera.transform.position;
			string s = " cam=(" + HostGame.F(c.x) + "," + HostGame.F(c.y) + "," + HostGame.F(c.z) + ") fov=" + HostGame.F(gm.mainCamera.fieldOfView);
			BackgroundParallax parallax = Object.FindObjectsOfType<BackgroundParallax>().FirstOrDefault();
			if (parallax != null)
				s += " parallax=" + HostGame.V(parallax.backgrounds[0].position);
			Shadow2D shadow = gm.player != null ? gm.player.GetComponentInChildren<Shadow2D>() : null;
			if (shadow != null)
				s += " shadow=" + HostGame.V(shadow.transform.position);
			return s;
		}

	}
}
