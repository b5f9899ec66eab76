/*
 * Serializable width and height pair, in pixels, for one resolution option.
 */
using UnityEngine;

[System.Serializable]
public class ScreenResolution 
{
    public int horizontal;
    public int vertical;
}
