/*
 * Every frame, resizes and moves this object to wrap the Target renderer's bounds. The scale
 * becomes the bounds size plus MarginSize on each side, and the position becomes the bounds center
 * plus PosOffset. Any axis whose Size or Pos flag is off keeps its current scale or position.
 */
using UnityEngine;

public class ClampToRendererBounds : MonoBehaviour
{
    public Renderer Target;
    
    public bool SizeX = true;
    public bool SizeY = true;
    public bool SizeZ;

    public Vector3 MarginSize;

    public bool PosX = true;
    public bool PosY = true;
    public bool PosZ;

    public Vector3 PosOffset;

    void Update()
    {
        // MarginSize is doubled because it pads both sides: a bounds width of 4 with MarginSize.x
        // 0.5 gives a scale x of 5.
        var size = this.Target.bounds.size + MarginSize * 2;
        var scl = this.transform.localScale;
        var pos = this.Target.bounds.center + PosOffset;
        var t = this.transform.position;

        if (!SizeX)
        {
            size.x = scl.x;
        }
        if (!SizeY)
        {
            size.y = scl.y;
        }
        if (!SizeZ)
        {
            size.z = scl.z;
        }

        if (!PosX)
        {
            pos.x = t.x;
        }
        if (!PosY)
        {
            pos.y = t.y;
        }
        if (!PosZ)
        {
            pos.z = t.z;
        }

        transform.localScale = size;
        transform.position = pos;
    }
}
