/*
 * Sets or clears world darkening on the main camera's GraphicsConfig. It then broadcasts the same
 * Block flag so object picking is blocked or unblocked, and finishes.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class BlockOrUnblockObjPickingAction : FsmStateAction
    {
        public bool Block;

        public override void OnEnter()
        {
            // Without a main camera the darkening step is skipped, but the signal is still sent.
            if (Camera.main != null)
            {
                GraphicsConfig cameraGraphicsConfig = Camera.main.GetComponent<GraphicsConfig>();
                cameraGraphicsConfig.WorldDarkening = Block;
            }

            Signals.Get<SetBlockStateForPickingObjects>().Dispatch(Block);
            Finish();
        }
    }
}
