/*
 * Inspector entry pairing a shop sprite with a material and index.
 */
using UnityEngine;

[System.Serializable]
public class Ball
{
    public Sprite image;

    public Material material;

    public int index;
}
