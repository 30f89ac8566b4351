using UnityEngine;

public class BasicImageAnimation : MonoBehaviour
{
    public Texture2D[] Frames;
    public float Fps;
    public int FrameIx = -1;

    private float lastFrameTime = 0;

    // Use this for initialization
    void Start()
    {
        FrameIx = (Frames.Length < 1) ? -1 : 0;
        // The floor on Fps keeps 1 / Fps finite.
        Fps = Mathf.Max(Fps, 0.001f);
    }

    // Update is called once per frame
    void Update()
    {
        float tdif = 1 / Fps; // how often we want to change frames, in secs

        if (Time.time - lastFrameTime < tdif) return;

        // Advancing by a fixed step instead of snapping to Time.time keeps the average frame rate
        // steady; after a long stall, frames catch up one per Update.
        lastFrameTime += tdif;

        if (Frames.Length < 1) return;

        FrameIx = (FrameIx + 1) % Frames.Length;

        MeshRenderer rendr = GetComponent<MeshRenderer>();
        if (rendr != null)
        {
            rendr.material.mainTexture = Frames[FrameIx];
        }
    }
}
