using UnityEngine;
using UnityEngine.UI;

//used to prevent bugs from clicking through UI/animations

public class ClickCatcher : Graphic, ICanvasRaycastFilter
{
    /// <summary>
    /// Accepting every point makes the whole rect block clicks to anything underneath.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 pos, Camera c)
    {
        return true;
    }

    /// <summary>
    /// An empty mesh keeps it invisible while it still catches raycasts.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
