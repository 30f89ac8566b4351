/*
 * Feeds player input into each STestLight's ClosestInput every frame, and records the completion
 * time on the shared STestTimer once every light is full. Until the first touch arrives, the mouse
 * position goes to all lights. After that, each light is given the touch nearest to it. More
 * touches than lights clear every light and show the mistake marker. When it is not the local
 * player's turn, the method returns before reading any input.
 */
using UnityEngine;
using System.Collections.Generic;

class FollowLightsInput : STestBehaviour
{
    public STestLight[] Lights;
    public MeshRenderer MistakeX;

    private bool noTouch = true;
    private List<Vector2> touchesTemp = new List<Vector2>(3);
    private STestTimer timer;

    internal override void SyncWrite() {} // For input 

    internal override void SyncRead() {} // Input is obviously typically NOT readonly.


    void Start()
    {
        for (int i = 0; i < Lights.Length; i++)
        {
            Lights[i].HandIndex = i;
            // Seeds each light's input at (0, 100) rather than zero, so the light reads as real
            // but distant input until the player moves.
            Lights[i].ClosestInput = Vector2.up*100f;
        }

        timer = STController.GetComponentInChildren<STestTimer>();
    }

    void Update()
    {
        var cam = Camera.allCameras[0];
        // The flag latches: once any frame has a touch it stays false, and the mouse path is never
        // used again.
        noTouch &= Input.touchCount < 1;
        
        #region <<< DEBUG or pass device controls to local player >>>
        if (STController.GDM != null && !STController.GDM.IsLocalTurn)
        {
            updateWatching();
            return;
        }
        #endregion
        
        // Input is ignored while the timer's countdown is still running.
        if (timer.CountdownT0 > 0f) return;
        if (noTouch) 
        {
            foreach (var light in Lights) 
                light.ClosestInput = (Vector2) cam.ScreenToWorldPoint(Input.mousePosition);
        } 
        else
        {
            updateTouchInput(cam);
        }

        if (isTestComplete())
            timer.TimeCompleted = timer.CurTime;
    }

    private void updateWatching()
    {

    }


    private void updateTouchInput(Camera cam)
    {
        var count = Input.touchCount;
        if (count < 1) return;

        // Example: with 2 lights and 3 touches, every light gets zero (which OnTarget treats as no
        // input), and the X is placed at GetTouch(2), the third touch.
        if (count > Lights.Length)
        {
            foreach(var light in Lights)
                light.ClosestInput = Vector2.zero;

            var faultTouch = Input.GetTouch(Lights.Length);
            MistakeX.enabled = true;
            MistakeX.transform.position = (Vector2) cam.ScreenToWorldPoint(faultTouch.position);
        }
        else
        {
            MistakeX.enabled = false;
            touchesTemp.Clear();
            for (var i = 0; i < count; i++ )
                touchesTemp.Add((Vector2)cam.ScreenToWorldPoint(Input.GetTouch(i).position));
            foreach (var light in Lights)
            {
                // Starts far away so the first touch always wins, and later touches replace it
                // only when nearer to this light. Several lights may pick the same touch.
                var closest = Vector2.one * 100000f;
                for (var i = 0; i < count; i++)
                {
                    if (((Vector2) light.transform.position - closest).sqrMagnitude > ((Vector2) light.transform.position - touchesTemp[i]).sqrMagnitude)
                        closest = touchesTemp[i];
                }
                light.ClosestInput = closest;
            }
        }
    }

    private bool isTestComplete()
    {
        foreach (var light in Lights)
            if (light.Fullness < 1f)
                return false;
        return true;
    }
}
