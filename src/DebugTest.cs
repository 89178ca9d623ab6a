/*
 * Places and scales this object in a background camera's view so it appears where a world position
 * would appear through the main camera, and fades it in as the main camera moves away from z = 0.
 * Awake finds the background camera by name, and LateUpdate runs one of two modes chosen by test.
 */
using UnityEngine;

public class DebugTest : MonoBehaviour {

    public Camera bgCamera;
    public Vector3 position;
    public int test;
    public float scaleFactor = 1.0f;
    void Awake()
    {
        // If several cameras share the name, the last one found is kept; if none matches, bgCamera
        // keeps its inspector value.
        for (int i = 0; i < Camera.allCamerasCount; ++i)
        {
            if (Camera.allCameras[i].transform.name == "BG Camera")
            {
                bgCamera = Camera.allCameras[i];
            }
        }
    }

	// Update is called once per frame
    void LateUpdate()
    {
        if (test == 0)
        {
            for (int i = 0; i < 100; ++i)
            {
                Vector3 positionVP = Camera.main.WorldToViewportPoint(position);
                // Viewport x and y keep the on-screen spot, while a fixed depth of 200 sets the
                // distance in front of the background camera.
                positionVP.z = 200f;
                Vector3 positionWorldBG = bgCamera.ViewportToWorldPoint(positionVP);

                transform.position = positionWorldBG;

                positionVP = Camera.main.WorldToViewportPoint(position + Vector3.right);
                positionVP.z = 200f;
                Vector3 positionWorldBG2 = bgCamera.ViewportToWorldPoint(positionVP);

                float offset = (positionWorldBG2 - positionWorldBG).magnitude;
                transform.localScale = 4 * offset * Vector3.one;
            }

            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            // Alpha grows with the main camera's distance along z: z = -5000 gives 0.5, and Lerp
            // clamps anything beyond 10000 to 1.
            Color color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, Mathf.Abs(Camera.main.transform.position.z / 10000)));
            renderer.color = color;
        }
        else if (test == 1) {
            Vector3 zeroPos = (Vector3)UniverseManager.Instance.GetCurrentWorldSystemPosition();
            Vector3 pos = position - zeroPos;
            Vector3 positionVP = Camera.main.WorldToViewportPoint(pos);
            positionVP.z = 200f;
            Vector3 positionWorldBG = bgCamera.ViewportToWorldPoint(positionVP);

            transform.position = positionWorldBG;

            // 약 1000만킬로 가까이 다가가면 1000km를 1픽셀보다 조금 적게 잡아도 보간해서 표시해준다.
            // 이게 스케일 문제인지, 카메라 컬링 문제인지 모르겠다.
            positionVP = Camera.main.WorldToViewportPoint(pos + 1000f * Vector3.right);
            positionVP.z = 200f;
            Vector3 positionWorldBG2 = bgCamera.ViewportToWorldPoint(positionVP);

            // A 1000-unit span is projected and then scaled by 0.001 to get the size of one unit.
            float offset = 0.001f * (positionWorldBG2 - positionWorldBG).magnitude;
            transform.localScale = scaleFactor*offset * Vector3.one;

            Color color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, Mathf.Abs(Camera.main.transform.position.z / 10000)));

            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.color = color;
            }

            MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
            if (meshRenderer != null)
            {
                // sharedMaterial changes the material asset itself, so every renderer using it
                // takes this color.
                meshRenderer.sharedMaterial.color = color;
            }


        }

	}
}
