/*
 * Highlights the looked-up UI element by sending an ObjectHighlightVO with its target,
 * HighlightId, Fudge and Offset on TutorialHighlightSignal. With EveryFrame set the action keeps
 * running, so the base class retries the lookup and the signal is resent on each update, picking
 * up changed Fudge or target values.
 */
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Tutorial;
using Zenlevel.Logging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class HighlightTutorialAction : ATutorialHighlightAction
    {
        #region non SDK apis

        public FsmInt HighlightId;

        public FsmFloat Fudge = 1f;

        public FsmBool EveryFrame;

        public Vector2 Offset;

        #endregion

        private ObjectHighlightVO highlightVO;

        protected override void Process()
        {
            if (selectedObject != null)
            {
                // One VO instance is created on first use and reused for every later dispatch from
                // this action, so listeners that keep it see its fields overwritten.
                if (highlightVO == null)
                {
                    highlightVO = new ObjectHighlightVO();
                }
                highlightVO.Target = selectedObject;
                highlightVO.Id = HighlightId.Value;
                highlightVO.Fudge = Fudge.Value;
                highlightVO.Offset = Offset;
                highlightVO.IsOn = true;

                Signals.Get<TutorialHighlightSignal>().Dispatch(highlightVO);
            }
            else
            {
                HogLog.LogWarning(
                    string.Format("Couldn't find element of id {0}! Skipping.", ElementId.Value),
                    LogChannel.Tutorial);
            }

            if (!EveryFrame.Value)
            {
                Finish();
            }
        }
    }
}
