/*
 * Serializable settings for a cinematic's end: rotation reset, animator and final animation data.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

namespace Zenlevel.HOG.GameMode
{
    [Serializable]
    public struct CinematicEndData
    {
        public bool resetRotation;
        public Animator animator;
        public InspectablesAnimationData finalAnimationData;
    }
}
