using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI.Tutorial;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Places an arrow on the currently displayed hedden object scene.
    /// Defined by the IdRef, the arrow will be placed pointing down to the hidden object.
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class PlaceWorldspaceArrowAction : FsmStateAction
    {
        /// <summary>
        /// Must match the id of an object in the hidden object scene that is currently displayed.
        /// </summary>
        public string HiddenObjectId;

        // In meters
        public float Distance = 1;
        // In meters/seconds
        public float Speed = 1;
        // In meters
        public float Amplitude = 0.01f;
        /// <summary>
        /// Code that runs on entering the state.
        /// </summary>
        public override void OnEnter()
        {
            // Distance, speed and amplitude are in meters and meters per second, and are passed
            // through unchanged.
            Signals.Get<PlaceTutorialArrowSignal>().Dispatch(new TutorialArrowVO(HiddenObjectId, Distance, Speed, Amplitude));
            Finish();
        }
    }
}
