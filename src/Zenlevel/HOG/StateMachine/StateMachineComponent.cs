/*
 * Unity component that sits beside a PlayMakerFSM and ties it to game signals. Awake subscribes to
 * the cleanup and player-started signals, and OnDestroy unsubscribes both before raising
 * ComponentDestruction. A cleanup signal destroys this GameObject only when it names it. Pressing
 * play forwards a "PlayerPressedPlay" event to the FSM.
 */
using System;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Loading;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine
{
	[RequireComponent(typeof(PlayMakerFSM))]
	public class StateMachineComponent : MonoBehaviour
	{
		protected PlayMakerFSM _fsm;

		/// <summary>
		/// Fetches the PlayMakerFSM on first access and caches it; RequireComponent guarantees one
		/// is present on the GameObject.
		/// </summary>
		protected PlayMakerFSM fsm
		{
			get
			{
				if (_fsm == null)
				{
					_fsm = GetComponent<PlayMakerFSM>();
				}
				return _fsm;
			}
			set { _fsm = value; }
		}

		public event Action ComponentDestruction;

	    private void Awake()
	    {
	        Signals.Get<CleanUpStateMachineSignal>().AddListener(OnCleanUpStateMachine);
            Signals.Get<PlayerStartedGameSignal>().AddListener(OnPlayerPressedPlay);
        }

	    private void OnCleanUpStateMachine(GameObject target)
	    {
	        // Every component receives every cleanup signal, so the equality check is what limits
	        // destruction to the targeted object.
	        if (target == gameObject)
	        {
	            Destroy(gameObject);
	        }
	    }

	    /// <summary>
	    /// Activates the GameObject and enables the FSM, refreshing the cached reference first.
	    /// </summary>
	    public void Initialize()
		{
		    gameObject.SetActive(true);
			fsm = GetComponent<PlayMakerFSM>();
			fsm.enabled = true;
	    }

		void OnDestroy()
		{
		    Signals.Get<CleanUpStateMachineSignal>().RemoveListener(OnCleanUpStateMachine);
            Signals.Get<PlayerStartedGameSignal>().RemoveListener(OnPlayerPressedPlay);

            // Raised after the listeners are removed, so handlers run when this component no
            // longer reacts to signals.
            if (ComponentDestruction != null)
			{
				ComponentDestruction();
			}
		}

        private void OnPlayerPressedPlay()
        {
            // The FSM needs an event with exactly this name for the press to have an effect.
            fsm.SendEvent("PlayerPressedPlay");
        }
	}
}
