/*
 * Holds an atlas image path, its width and height, and a list of named rectangles.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SubTexture
{
    public string name;
    public Rect rect;
}

public class TextureAtlas : ScriptableObject
{
    public string imagePath;

    public List<SubTexture> subTextures;

    public int width;
    public int height;
};
