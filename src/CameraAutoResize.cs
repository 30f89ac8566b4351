/*
 * Each frame sets the orthographic camera size so the world scale of SizingDrinkard, plus padding,
 * fits on screen.
 */
using UnityEngine;

class CameraAutoResize : MonoBehaviour
{
    public MeshRenderer SizingDrinkard;
    public Vector2 PaddingPercent;

    Camera cam;

    // Update is called once per frame
    void Update()
    {
        if (cam == null) { if ((cam = GetComponent<Camera>()) == null) return; }
        Vector2 sizingKardExtents = Vector2.Scale(SizingDrinkard.transform.lossyScale, (Vector2.one + PaddingPercent));
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float invAspect = 1 / screenAspect;
        // The width is divided by the aspect ratio. Example: extents (2,1) at 16/9 give
        // max(0.5625, 0.5) = 0.5625.
        float orthoSize = Mathf.Max(sizingKardExtents.x * 0.5f * invAspect, sizingKardExtents.y * 0.5f);
        if (cam.orthographicSize != orthoSize) { Debug.Log("Set orthosize to " + orthoSize); cam.orthographicSize = orthoSize; }
    }
}
