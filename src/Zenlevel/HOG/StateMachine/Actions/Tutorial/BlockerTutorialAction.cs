/*
 * Shows or hides the tutorial blocker around a registry element. It sends an ObjectHighlightVO
 * carrying the target, IsOn and Offset on TutorialBlockerSignal, then finishes in the same call.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI.Tutorial;
using Zenlevel.Logging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class BlockerTutorialAction : ATutorialHighlightAction
    {
        #region non SDK apis

        public FsmBool IsOn = true;

        public Vector2 Offset;

        #endregion

        protected override void Process()
        {
            // Turning the blocker off does not need the element. With IsOn false, the signal goes
            // out even when the lookup failed and Target is null.
            if (selectedObject != null || !IsOn.Value)
            {
                var vo = new ObjectHighlightVO();
                vo.Target = selectedObject;
                vo.IsOn = IsOn.Value;
                vo.Offset = Offset;
                Signals.Get<TutorialBlockerSignal>().Dispatch(vo);
            }
            else
            {
                HogLog.LogWarning(
                    string.Format("Couldn't find element of id {0}! Skipping.", ElementId.Value), LogChannel.Tutorial);
            }
            Finish();
        }
    }
}
