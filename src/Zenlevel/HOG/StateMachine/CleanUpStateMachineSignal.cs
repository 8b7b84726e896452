/*
 * Signal carrying a GameObject whose StateMachineComponent should destroy it.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine
{
    public class CleanUpStateMachineSignal : ASignal<GameObject>
    {
    }
}
