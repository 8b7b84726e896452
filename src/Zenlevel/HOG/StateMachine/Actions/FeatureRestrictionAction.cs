/*
 * Switches one RestrictableFeature on or off through the RestrictionManager singleton when the
 * state is entered, then finishes at once. IsRestricted picks the call: true restricts Feature and
 * false lifts the restriction. Both branches pass the same fixed caller label.
 */
using HutongGames.PlayMaker;
using Zenlevel.HOG.RestrictionSystem;

namespace Zenlevel.HOG.StateMachine.Actions
{
    /// <summary>
    /// Applies a given feature restriction.
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class FeatureRestrictionAction : FsmStateAction
    {
        public RestrictableFeature Feature;

        public FsmBool IsRestricted;

        /// <summary>
        /// Code that runs on entering the state.
        /// </summary>
        public override void OnEnter()
        {
            if (IsRestricted.Value)
            {
                RestrictionManager.Instance.RestrictFeature(Feature, "FeatureRestrictionAction");
            }
            else
            {
                RestrictionManager.Instance.UnrestrictFeature(Feature, "FeatureRestrictionAction");                
            }
            Finish();
        }
    }
}
