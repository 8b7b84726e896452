/*
 * Data holders for inspectables: hot spot framing, animation steps wrapped in pre and post events,
 * and pop-up text ids. Only the first two structs are Serializable.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

namespace Zenlevel.HOG.GameMode
{
    [Serializable]
    public struct InspectableHotSpotFramingData
    {
        public Quaternion localOrientation;
        public Vector3 localPos;
        public Vector2 cookieOffset;
        public float cookieScale;
    }

    [Serializable]
    public struct InspectablesAnimationData
    {
        /// <summary>
        /// preAction and postAction are UnityEvents, so they can be wired in the Inspector.
        /// </summary>
        public UnityEvent preAction;
        public string parameterName;
        public bool isTrigger;
        public string animationID;
        public UnityEvent postAction;
    }

    public struct InspectablesPopUpData
    {
        public string HeaderLocaId;
        public string BodyLocaId;
        public InspectableHotSpot hotSpot;
    }
}
