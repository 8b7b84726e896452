/*
 * Value struct carrying a hidden object id with the distance, speed and amplitude that
 * WorldspaceArrowComponent.Setup takes; being a struct, it is copied on assignment.
 */
using Zenlevel.HOG.GameMode;
using UnityEngine;

namespace Zenlevel.HOG.UI.Tutorial
{
    public struct TutorialArrowVO
    {
        public string HiddenObjectId;

        public float Distance;
        public float Speed;
        public float Amplitude;

        public TutorialArrowVO(string hiddenObjectId, float distance, float speed, float amplitude)
        {
            HiddenObjectId = hiddenObjectId;
            Distance = distance;
            Speed = speed;
            Amplitude = amplitude;
        }
    }
}
