/*
 * Forwards string ids: OnAnimationEnd dispatches its id as an InspectablesHotSpotAnimationEnded
 * signal, and PlayStinger plays its id as an event through HOGAudioManager, passing true and an
 * empty parameter array.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Messaging;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public class InspectableHotSpotAnimationEventDispatcher : MonoBehaviour
    {
        public void OnAnimationEnd(string animationEventID)
        {
            Signals.Get<InspectablesHotSpotAnimationEnded>().Dispatch(animationEventID);
        }

        public void PlayStinger(string audioEventID)
        {
            ASingleton<HOGAudioManager>.Instance.PlayEvent(audioEventID, true, new KeyValuePair<string, float>[0]);
        }
    }
}
