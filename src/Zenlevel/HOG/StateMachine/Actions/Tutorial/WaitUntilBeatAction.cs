using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Transactions;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    // Waits until a certain beat in the Chapter is completed.
	[ActionCategory("Deadline - Tutorial")]
	public class WaitUntilBeatAction : FsmStateAction
	{
		public FsmInt ChapterId;
		public FsmInt Beat;

		private bool hasRegistered;

		/// <summary>
		/// If the beat is already reached, Verify finishes at once and no listener is added.
		/// </summary>
		public override void OnEnter()
		{
			if(!Verify())
			{
				Signals.Get<TransactionSuccesfulSignal>().AddListener(OnTransactionSuccesful);
				hasRegistered = true;
			}
		}

		/// <summary>
		/// Verify removes the listener and clears hasRegistered on success, so in that case the
		/// listener is not removed here.
		/// </summary>
		public override void OnExit()
		{
			if(hasRegistered)
			{
				Signals.Get<TransactionSuccesfulSignal>().RemoveListener(OnTransactionSuccesful);
				hasRegistered = false;
			}
		}

		/// <summary>
		/// Only transactions crediting the chapter item trigger a recheck; others are ignored.
		/// </summary>
		private void OnTransactionSuccesful(Transaction trans)
		{
			for(int i = 0; i < trans.Credits.Count; i++)
			{
				if(trans.Credits[i].ItemId == ChapterId.Value)
				{
					Verify();
					return;
				}
			}
		}

		/// <summary>
		/// Succeeds when the player holds at least Beat of the chapter item, as judged by
		/// HasAmount.
		/// </summary>
		private bool Verify()
		{
			if (ModelManager.Instance.Player.HasAmount(ChapterId.Value, Beat.Value))
			{
				if(hasRegistered)
				{
					Signals.Get<TransactionSuccesfulSignal>().RemoveListener(OnTransactionSuccesful);
				}
				hasRegistered = false;
				Finish();
				return true;
			}

			return false;
		}
	}
}
