/*
 * PlayMaker action that requests a game notification for the chosen localization key and timings.
 * It then either finishes at once or stays in the state until the matching end signal arrives.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using Zenlevel.Loca;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions {
	[ActionCategory("Deadline")]
	public class DisplayGameNotificationAction : FsmStateAction {

		[LocalizationField]
		public string LocalizationKey;
		public bool WaitForFinish = true;

		public float TransitionDuration = 0.5f;
		public float YieldDuration = 2;

		public override void OnEnter() {
			Signals.Get<DisplayGameNotificationSignal>().Dispatch(
				new GameNotificationVO(LocalizationKey, null, TransitionDuration, YieldDuration)
			);
			if(WaitForFinish) {
				Signals.Get<GameNotificationEndedSignal>().AddListener(OnGameNotificationEnded);
			} else {
				Finish();
			}
		}

		void OnGameNotificationEnded(string msg) {
			// Only an end signal for this action's own key completes it. The listener is removed
			// before finishing, so a later notification cannot finish the action a second time.
			if(msg.Equals(LocalizationKey)) {
				Signals.Get<GameNotificationEndedSignal>().RemoveListener(OnGameNotificationEnded);
				Finish();
			}
		}
	}
}
