/*
 * Applies sortingLayerName once at Start to the renderer on this particle system's object, so its
 * particles draw in that layer.
 */
using UnityEngine;

public class SetParticleSortingLayer : MonoBehaviour
{
    public string sortingLayerName;

    // Use this for initialization
    void Start()
    {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
    }
}
