using HutongGames.PlayMaker;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Centers the HOG hub and the HOG event onto the given story beat
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CenterOnStorybeatAction : FsmStateAction
    {
        public FsmInt StoryBeatIndex;
        /// <summary>
        /// Defaults to half a second of travel.
        /// </summary>
        public FsmFloat TravelTime = 0.5f;

        /// <summary>
        /// Code that runs on entering the state.
        /// </summary>
        public override void OnEnter()
        {
            // The beat index and travel time go to whichever listeners center the hub and event
            // views.
            Signals.Get<CenterOnBeatIndexSignal>().Dispatch(StoryBeatIndex.Value, TravelTime.Value);
            Finish();
        }
    }
}
