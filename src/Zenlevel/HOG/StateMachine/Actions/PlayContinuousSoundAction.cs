/*
 * Plays the audio event named by SoundId through HOGAudioManager using the one-argument PlayEvent
 * call, then finishes immediately.
 */
using HutongGames.PlayMaker;
using Zenlevel.HOG.Audio;
namespace Zenlevel.HOG.StateMachine.Actions {
    [ActionCategory("Deadline")]
    public class PlayContinuousSoundAction:FsmStateAction {
        public FsmString SoundId;
        public override void  OnEnter() {
                HOGAudioManager.Instance.PlayEvent(SoundId.Value);
                Finish();
        }
    }
}
