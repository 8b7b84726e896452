/*
 * Mutable data classes passed through tutorial signals. ObjectHighlightVO serves highlights, input
 * restriction and UI arrows, and its Id picks one of two highlight slots, so only 0 and 1 are
 * accepted there. Being classes, they reach the panel controller as the very object sent, so later
 * edits by the sender are seen.
 */
namespace Zenlevel.HOG.UI.Tutorial
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ObjectHighlightVO
    {
        public RectTransform Target { get; set; }
        public int Id { get; set; }
        public float Fudge { get; set; }
        public bool IsOn { get; set; }
        public Vector2 Offset { get; set; }
        public float Amplitude { get; set; }
        public float Speed { get; set; }
        public TooltipPosition RelativePosition { get; set; }
    }

    public class CalloutVO
    {
        public string MessageLocaId { get; set; }

        public Vector2 Offset { get; set; }

        public ScreenQuadrant Quadrant { get; set; }

        public RectTransform Target { get; set; }

        public TooltipPosition RelativePosition { get; set; }

        public float PreferredWidth { get; set; }
    }

    public class DynamicUIElementVO
    {
        public RectTransform Template { get; set; }

        public ScreenQuadrant Quadrant { get; set; }

        public Vector2 Offset { get; set; }
    }   
}
