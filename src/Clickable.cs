using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Draws nothing but still takes part in UI raycasts, so it can receive clicks over an area without
/// a visible image.
/// </summary>
public class Clickable : Graphic
{
    /// <summary>
    /// Leaving the vertex list empty is what keeps the element invisible.
    /// </summary>
    override protected void OnFillVBO(List<UIVertex> vbo)
    {
        //do not add geometry
    }
}
