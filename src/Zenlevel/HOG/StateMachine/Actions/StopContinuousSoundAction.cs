/*
 * Stops the audio event named by SoundId through the HOG audio manager, passing true as the second
 * argument, and finishes at once.
 */
using Zenlevel.HOG.Audio;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions
{
    [ActionCategory("Deadline")]
    public class StopContinuousSoundAction : FsmStateAction
    {
        public FsmString SoundId;

        public override void OnEnter()
        {
            HOGAudioManager.Instance.StopEvent(SoundId.Value, true);
            Finish();
        }
    }
}
