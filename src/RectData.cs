/*
 * Bundles the rect to move, the canvas whose size sets the travel distance, and whether it flies
 * in or out.
 */
using UnityEngine;

public struct RectData
{
    public RectTransform canvasRect;
    public RectTransform movingRect;
    public bool flyIn;

    public RectData(RectTransform movingRect, RectTransform canvasRect, bool flyIn)
    {
        this.canvasRect = canvasRect;
        this.movingRect = movingRect;
        this.flyIn = flyIn;
    }
}
