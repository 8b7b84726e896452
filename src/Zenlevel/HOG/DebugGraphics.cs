/*
 * Queues screen-space line segments and draws them in red with immediate-mode GL after the camera
 * renders, then empties the queue. Lines must therefore be queued again every frame. The queue is
 * static and shared by all instances, and the first OnPostRender to run draws and clears it.
 */
namespace Zenlevel.HOG {
using System.Collections.Generic;
using UnityEngine;

public class DebugGraphics : MonoBehaviour
{
    private static List<KeyValuePair<Vector2,Vector2>> lines = new List<KeyValuePair<Vector2,Vector2>>();

    [SerializeField]
    private Material mat;

    // Add a screen-space lines to be drawn on screen
    public void DrawScreenLine(Vector2 a, Vector2 b)
    {
        lines.Add(new KeyValuePair<Vector2,Vector2>(a,b));
    }

    void OnPostRender()
    {
        GL.PushMatrix();

        mat.SetPass(0);
        // LoadOrtho maps (0,0) to the bottom-left and (1,1) to the top-right, so queued points are
        // in normalised viewport units, not pixels.
        GL.LoadOrtho();
        GL.Begin(GL.LINES);
        GL.Color(Color.red);
        foreach(KeyValuePair<Vector2,Vector2> pair in lines)
        {
            GL.Vertex(pair.Key.ToVector3());
            GL.Vertex(pair.Value.ToVector3());
        }
        GL.End();

        GL.PopMatrix();

        lines.Clear();
    }
}
}
