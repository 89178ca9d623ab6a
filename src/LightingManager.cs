/*
 * Keeps one persistent lighting controller that balances a nearby point "sun" light against a
 * directional light, depending on how far the sun is from the main camera in the XY plane. Update
 * does this blending each frame, while AddSunLight starts a coroutine that also fades the light
 * in, tints the scene ambient colour and restores the defaults once the sun light is gone. Every
 * ambient change is also pushed, scaled and clamped, to the "_CUSTOM_AMBIENT" shader global.
 */
using UnityEngine;
using System.Collections;

public class LightingManager : MonoBehaviour {
    private static LightingManager s_Instance = null;
    public static LightingManager Instance { 
        get {
            // Lazily finds the component in the scene when nothing has registered yet, for callers
            // that run before Awake.
            if (s_Instance == null) {
                s_Instance = FindObjectOfType(typeof(LightingManager)) as LightingManager;
            }
            return s_Instance;
        }
    }

    public Color defaultAmbientColor;
    public Color sunAmbientColor;

    public float customAmbientFactor = 1.275f;

    public Light directionalSunLight;

    public float directionalSunLightIntensity = 0.3f;
    public float pointSunLightIntensity = 0.3f;

    public Light pointSunLight;
    public AnimationCurve sunLightDistanceFactor;

    Coroutine sunLightCoroutine = null;

    UnscaledTimer sunLightTimer = new UnscaledTimer();

	void Awake() {
        // The first instance becomes the singleton and survives scene loads; any later duplicate
        // destroys its whole GameObject at once and skips the setup below.
        if (s_Instance == null) {
            s_Instance = this;
        } else if (s_Instance != this) {
            Debug.LogWarning("More than one LightingManager component found in the scene!");
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        UpdateCustomAmbient(defaultAmbientColor);
    }

    void OnDestroy() {
        if (s_Instance == this) {
            s_Instance = null;
        }
    }

    void OnEnable() {
    }

    void OnDisable() {
    }

    void Update() {
        if (pointSunLight != null && directionalSunLight != null) {
            // Only X and Y count, so camera depth does not change the blend; for example, if the
            // curve gives 0.25 at this distance, the point light gets 0.25*0.3 = 0.075 and the
            // directional light 0.75*0.3 = 0.225.
            var difference = (Vector2)pointSunLight.transform.position - (Vector2)Camera.main.transform.position;
            var lightIntensity = sunLightDistanceFactor.Evaluate(difference.magnitude);
            pointSunLight.intensity = lightIntensity * pointSunLightIntensity;
            directionalSunLight.intensity = (1.0f - lightIntensity) * directionalSunLightIntensity;
        } else if (directionalSunLight != null) {
            directionalSunLight.intensity = directionalSunLightIntensity;
        }
    }

    public void AddSunLight(Light sunLight, Color ambientColor, bool blendLight) {
        // Only one coroutine runs at a time; later calls just swap the light and colour that the
        // running loop reads on its next frame.
        if (sunLightCoroutine == null) {
            this.pointSunLight = sunLight;
            this.sunAmbientColor = ambientColor;
            if (blendLight) {
                sunLightTimer.Reset();
            }
            sunLightCoroutine = StartCoroutine(UpdateSunLight());
        } else {
            this.pointSunLight = sunLight;
            this.sunAmbientColor = ambientColor;
        }
    }

    void OnUniverseOffset(Vector3 offset) {
    }

	IEnumerator UpdateSunLight() {
        // A destroyed Light compares equal to null, so destroying the sun light ends the loop and
        // runs the restore steps below.
        while (pointSunLight != null) {
            var pointSunLightDir = (Vector2)pointSunLight.transform.position - (Vector2)Camera.main.transform.position;
            var lightIntensity = sunLightDistanceFactor.Evaluate(pointSunLightDir.magnitude);
            if (sunLightTimer.running) {
                // While the timer runs, the point-light share ramps up over two seconds, e.g.
                // halved at one second elapsed and full from two seconds on.
                lightIntensity *= Mathf.Min(sunLightTimer.elapsed / 2.0f, 1.0f);
            }
            pointSunLight.intensity = lightIntensity * pointSunLightIntensity;
            directionalSunLight.intensity = (1.0f - lightIntensity) * directionalSunLightIntensity;
            // The gap between 0.01 and 0.02 keeps the current active state for values in between,
            // so the light does not toggle every frame near a single threshold.
            if (directionalSunLight.intensity < 0.01f) {
                directionalSunLight.gameObject.SetActive(false);
            } else if (directionalSunLight.intensity > 0.02f) {
                directionalSunLight.gameObject.SetActive(true);
            }


            // Scaling the distance by 0.6 reads the curve as if the sun were closer, so the
            // ambient tint spreads farther than the light itself.
            var ambientIntensity = sunLightDistanceFactor.Evaluate(pointSunLightDir.magnitude * 0.6f);
            var ambientLight = Color.Lerp(defaultAmbientColor, sunAmbientColor, ambientIntensity);

            // Color.Lerp clamps t to 0..1: at z = -4500 the factor is 0.4, within |z| 900 it is
            // negative and has no effect, and from |z| 9900 on the ambient is fully the default.
            var camDistanceFactor = Mathf.Abs(GameManager.Instance.mainCamera.transform.position.z / 9000.0f) - 0.1f;
            ambientLight = Color.Lerp(ambientLight, defaultAmbientColor, camDistanceFactor);

            RenderSettings.ambientLight = ambientLight;
            UpdateCustomAmbient(RenderSettings.ambientLight);

            yield return null;
        }

        directionalSunLight.intensity = directionalSunLightIntensity;
        directionalSunLight.gameObject.SetActive(true);
        RenderSettings.ambientLight = defaultAmbientColor;
        UpdateCustomAmbient(RenderSettings.ambientLight);

        // Clearing the handle lets the next AddSunLight start a fresh coroutine.
        sunLightCoroutine = null;
    }

    void UpdateCustomAmbient(Color color) {
        // Each channel, alpha included, is capped at 1 after scaling, e.g. 0.8 * 1.275 = 1.02
        // becomes 1.
        var customAmbient = color * customAmbientFactor;
        customAmbient.r = Mathf.Min(customAmbient.r, 1.0f);
        customAmbient.g = Mathf.Min(customAmbient.g, 1.0f);
        customAmbient.b = Mathf.Min(customAmbient.b, 1.0f);
        customAmbient.a = Mathf.Min(customAmbient.a, 1.0f);
        Shader.SetGlobalColor("_CUSTOM_AMBIENT", customAmbient);
    }
}
