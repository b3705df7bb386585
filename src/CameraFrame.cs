using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area the camera keeps the centre of its view in while the frame is active, as an arena holds
/// the view on its room. The frame activated last rules; CleanAll lets every frame go when scenes
/// unload.
/// </summary>
public class CameraFrame : MonoBehaviour
{
    private static readonly List<CameraFrame> activeFrames = new List<CameraFrame>();

    /// <summary>
    /// Width and height of the area, centred on the frame's position.
    /// </summary>
    public Vector2 size = new Vector2(20f, 10f);

    public void Activate(bool activate)
    {
        activeFrames.Remove(this);
        if (activate)
            activeFrames.Add(this);
    }

    private void OnDisable()
    {
        Activate(false);
    }

    public static void CleanAll()
    {
        activeFrames.Clear();
    }

    /// <summary>
    /// position with x and y brought inside the active frame; unchanged without one.
    /// </summary>
    public static Vector3 ClampToActiveFrame(Vector3 position)
    {
        activeFrames.RemoveAll(f => f == null);
        if (activeFrames.Count == 0)
            return position;

        CameraFrame frame = activeFrames[activeFrames.Count - 1];
        Vector3 centre = frame.transform.position;
        position.x = Mathf.Clamp(position.x, centre.x - frame.size.x * 0.5f, centre.x + frame.size.x * 0.5f);
        position.y = Mathf.Clamp(position.y, centre.y - frame.size.y * 0.5f, centre.y + frame.size.y * 0.5f);
        return position;
    }
}
