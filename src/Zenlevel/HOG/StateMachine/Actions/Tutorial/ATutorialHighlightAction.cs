/*
 * Base for tutorial actions that act on a UI element looked up by id in the model's UI element
 * registry. Each enter and each update first resolves the RectTransform and then runs the
 * subclass's Process. An action that calls Finish gets no updates, so only subclasses that keep
 * running retry the lookup.
 */
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    public abstract class ATutorialHighlightAction : FsmStateAction
    {
        #region non SDK apis

        public FsmString ElementId;

        public FsmBool IsInAList;
        public FsmInt IndexInList;

        protected RectTransform selectedObject;

        #endregion

        /// <summary>
        /// Code that runs on entering the state.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            FetchObject();
            Process();
        }

        /// <summary>
        /// Code that runs when action should update.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            FetchObject();
            Process();
        }

        protected abstract void Process();

        protected void FetchObject()
        {
            // Once found, the element stays cached for the life of the action instance, so later
            // changes to ElementId are ignored. While it is not found, each call retries the
            // lookup.
            if (selectedObject != null)
            {
                return;
            }

            if (IsInAList.Value)
            {
                ModelManager.Instance.UIElementRegistry.TryGetListRectTransform(ElementId.Value, IndexInList.Value, out selectedObject);
            }
            else
            {
                ModelManager.Instance.UIElementRegistry.TryGetRectTransform(ElementId.Value, out selectedObject);
            }
        }
    }
}
