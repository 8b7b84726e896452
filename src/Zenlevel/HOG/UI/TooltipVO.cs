/*
 * Filled by TooltipTrigger, carried by DisplayTooltipSignal to the panel and held by
 * TooltipComponent, which rewrites TooltipPosition when it resolves the default side.
 */
using UnityEngine;
#pragma warning disable 1591

namespace Zenlevel.HOG.UI
{
    /// <summary>
    /// View Object used to model one tooltip instance.
    /// </summary>
    public class TooltipVO
    {
        public const int DEFAULT_TOOLTIP = 0;
        public const int INSPECTABLE_TOOLTIP = 1;

        public int TemplateId { get; set; }

        public string HeaderTextLocaId { get; set; }

        public string BodyTextLocaId { get; set; }

        /// <summary>
        /// Seconds taken by the animated shrink on dismissal.
        /// </summary>
        public float HideDuration = 0.5f;

        public float AutoHideDelay { get; set; }

        public bool Animate { get; set; }

        public TooltipPosition TooltipPosition { get; set; }

        /// <summary>
        /// When null, Position is the anchor instead.
        /// </summary>
        public Transform Transform { get; set; }

        public Vector2 Offset { get; set; }

        public Vector3 Position { get; set; }
    }
}
