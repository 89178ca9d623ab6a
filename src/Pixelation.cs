using UnityEngine;

public class Pixelation : MonoBehaviour
{
    public RenderTexture renderTexture;

    void Start()
    {
        // The ratio is rounded to a whole number, so 16:9 gives 2; it is at least 1.
        int asratio = Mathf.Max(1, Mathf.RoundToInt((float)Screen.width / Screen.height));
        renderTexture.width = NearestSuperiorPowerOf2(Mathf.RoundToInt(renderTexture.width * asratio));
        Debug.Log("(Pixelation)(Start)renderTexture.width: " + renderTexture.width);
    }

    void OnGUI()
    {
        // Higher depth draws behind GUI with a lower depth.
        GUI.depth = 20;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), renderTexture);
    }

    private int NearestSuperiorPowerOf2(int n)
    {
        return (int)Mathf.Pow(2, Mathf.Ceil(Mathf.Log(n) / Mathf.Log(2)));
    }
}
