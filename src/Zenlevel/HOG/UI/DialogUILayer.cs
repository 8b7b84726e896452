/*
 * Keeps one current dialog, a FIFO queue of dialogs waiting to open, and a history stack of shown
 * dialogs whose top is the current one. ShowScreen either queues a dialog or passes it to DoShow,
 * which pushes it to history, starts its transition and dispatches DialogOpenedSignal. HideScreen
 * pops the current entry, then opens the next queued dialog or, failing that, re-shows the
 * previous one from history. Each show or hide adds the screen to a transitioning set and
 * dispatches BlockSignal; the finished events remove it and dispatch UnblockSignal once the set is
 * empty. Popups are parented under a separate priority layer that darkens the background, and
 * Initialize must run before any screen is registered or shown.
 */
namespace Zenlevel.HOG.UI
{
	using System.Collections.Generic;
	using Zenlevel.HOG.Logging;
	using Zenlevel.HOG.Messaging;
	using Zenlevel.Logging;
	using UnityEngine;

	public class DialogUILayer : AUILayerController<IDialogScreenController>
	{
		[SerializeField]
		private DialogProtoLayer priorityLayer;
		/// <summary>
		/// Holds dialogs that were requested while another was current. HideScreen takes them one
		/// at a time, and checks this queue before it turns to history.
		/// </summary>
		private Queue<DialogHistoryEntry> dialogQueue;
		/// <summary>
		/// The top is always the current dialog's entry, which HideScreen pops. The entry beneath
		/// it is re-shown when the queue is empty.
		/// </summary>
		private Stack<DialogHistoryEntry> dialogHistory;

		//This is to track the screens that are current transitioning.
		private HashSet<IUIScreenController> screensTransitioning;

		/// <summary>
		/// True while any screen has started an in- or out-transition whose finished event has not
		/// yet arrived.
		/// </summary>
		public bool ScreenTransitionInProgress
		{
			get
			{
				return this.screensTransitioning.Count > 0;
			}
		}

		public IDialogScreenController CurrentDialog
		{
			get;
			private set;
		}

		public override void Initialize()
		{
			base.Initialize();
			screenControllers = new Dictionary<string, IDialogScreenController>();
			dialogQueue = new Queue<DialogHistoryEntry>();
			dialogHistory = new Stack<DialogHistoryEntry>();
			screensTransitioning = new HashSet<IUIScreenController>();
		}

		protected override void ProcessNewScreen(string screenId, IDialogScreenController controller)
		{
			base.ProcessNewScreen(screenId, controller);
			// These handlers keep screensTransitioning in step with the animations and let a
			// dialog close itself; ProcessScreenUnregister removes the same three.
			controller.InTransitionFinished += OnInAnimationFinished;
			controller.OutTransitionFinished += OnOutAnimationFinished;
			controller.CloseRequest += OnCloseRequestedByDialog;
		}

		protected override void ProcessScreenUnregister(string screenId, IDialogScreenController controller)
		{
			base.ProcessScreenUnregister(screenId, controller);
			controller.InTransitionFinished -= OnInAnimationFinished;
			controller.OutTransitionFinished -= OnOutAnimationFinished;
			controller.CloseRequest -= OnCloseRequestedByDialog;
		}

		private void OnInAnimationFinished(IUIScreenController screen)
		{
			this.RemoveTransition(screen);
		}

		private void OnOutAnimationFinished(IUIScreenController screen)
		{
			this.RemoveTransition(screen);

			var dialogScreen = screen as IDialogScreenController;
			// This handler is only subscribed in ProcessNewScreen, which receives dialog
			// controllers, so the cast yields a dialog.
			if (dialogScreen.IsPopup)
			{
				// DoShow darkened the priority layer when the popup opened, so the darkening is
				// recomputed now that it has left.
				this.priorityLayer.RefreshDarken();
			}
			Signals.Get<DialogClosedSignal>().Dispatch(dialogScreen);
		}

		private void OnCloseRequestedByDialog(IUIScreenController screen)
		{
			HideScreen(screen as IDialogScreenController);
		}

		public override void ReparentScreen(IUIScreenController controller, Transform screenTransform)
		{
			IDialogScreenController dialog = controller as IDialogScreenController;
			// A non-dialog is logged and still parented by the base. Popups go under the priority
			// layer and skip the base call.
			if (dialog == null)
			{
				HogLog.LogWarning("Screen " + screenTransform.name + "is not a Dialog!", LogChannel.UI);
			}
			else if (dialog.IsPopup)
			{
                priorityLayer.AddScreen(screenTransform);
                return;
            }
			base.ReparentScreen(controller, screenTransform);
		}

		public override void ShowScreen(IDialogScreenController screen)
		{
			// Null properties make ShouldEnqueue fall back to the prefab's own priority.
			this.ShowScreen<IDialogProperties>(screen, null);
		}

		public override void ShowScreen<P>(IDialogScreenController screen, P properties)
		{
			// Properties that do not implement IDialogProperties become null here, and
			// ShouldEnqueue and DoShow treat them as absent.
			var dialogProperties = properties as IDialogProperties;
			if (this.ShouldEnqueue(screen, dialogProperties))
			{
				this.EnqueueDialog(screen, properties);
			}
			else
			{
				this.DoShow(screen, dialogProperties);
			}
		}

		/// <summary>
		/// Should the opened screen be enqueued and opened later than the queued ones?
		/// </summary>
		/// <param name="screenController">Screen controller.</param>
		/// <param name="dialogProp">Properties used to show the panel.</param>
		private bool ShouldEnqueue(IDialogScreenController screenController, IDialogProperties dialogProp)
		{
			// Nothing is queued when no dialog is open. Over an open one, a dialog waits behind
			// those already queued unless it is ForceForeground.
			if (this.CurrentDialog == null)
			{
				return false;
			}
			// The properties' priority counts only when SuppressPrefabProperties is set. Example:
			// a prefab without ForceForeground, opened with ForceForeground properties and the
			// suppress flag, is shown at once; without the flag it is queued.
			if (dialogProp != null && dialogProp.SuppressPrefabProperties)
			{
				return !(dialogProp.DialogPriority == DialogPriority.ForceForeground);
			}
			else
			{
				return !(screenController.DialogPriority == DialogPriority.ForceForeground);
			}
		}

		public override void HideScreen(IDialogScreenController screen)
		{
			// Only the current dialog can be hidden. A request for a queued or history dialog is
			// logged and ignored.
			if (screen == this.CurrentDialog)
			{
				// Removes the entry DoShow pushed for this dialog, which exposes the previous
				// entry.
				this.dialogHistory.Pop();
				this.AddTransition(screen);
				screen.Hide(true);
				// Cleared before the next dialog is shown, so DoShow does not apply
				// HideOnForegroundLost to the dialog just hidden.
				this.CurrentDialog = null;
				// DialogClosedSignal goes out once, when the out-transition finishes.
				if (this.dialogQueue.Count > 0)
				{
					// Queued dialogs come before history. With history X under A and B queued,
					// hiding A shows B; X is re-shown only after B is hidden and the queue is
					// empty.
					this.ShowNextInQueue();
				}
				else if (this.dialogHistory.Count > 0)
				{
					// The previous entry is popped here and pushed again by DoShow, which re-shows
					// it with its stored properties.
					this.ShowPreviousInHistory();
				}
			}
			else
			{
				HogLog.LogWarning(string.Format("[DialogUILayer] Hide requested on screen ({0}) that is not the current ({1})! Ignoring request.", screen.ScreenId, this.CurrentDialog != null ? this.CurrentDialog.ScreenId : "current is null"), LogChannel.UI);
			}
		}

		public override void HideAll(bool animate = true)
		{
			// History is cleared but the queue is kept, so queued dialogs stay pending.
			base.HideAll(animate);
			this.CurrentDialog = null;
			this.priorityLayer.RefreshDarken();
			this.dialogHistory.Clear();
		}

		private void EnqueueDialog<P>(IDialogScreenController screen, P properties) where P : IScreenProperties
		{
			// The properties must implement IDialogProperties, or the cast throws.
			this.dialogQueue.Enqueue(new DialogHistoryEntry(screen, (IDialogProperties)properties));
		}

		private void EnqueueDialog(ADialogScreenController<IDialogProperties> screen)
		{
			this.dialogQueue.Enqueue(new DialogHistoryEntry(screen, new DialogProperties(false)));
		}

		private void ShowPreviousInHistory()
		{
			if (this.dialogHistory.Count > 0)
			{
				DialogHistoryEntry historyEntry = this.dialogHistory.Pop();
				this.DoShow(historyEntry);
			}
		}

		private void ShowNextInQueue()
		{
			if (this.dialogQueue.Count > 0)
			{
				DialogHistoryEntry queueEntry = this.dialogQueue.Dequeue();
				this.DoShow(queueEntry);
			}
		}

		private void DoShow(IDialogScreenController screen, IDialogProperties properties)
		{
			this.DoShow(new DialogHistoryEntry(screen, properties));
		}

		protected virtual void DoShow(DialogHistoryEntry dialogEntry)
		{
			// The outgoing dialog is hidden only when it is a different screen, is marked
			// HideOnForegroundLost and the incoming one is not a popup; otherwise it stays shown
			// underneath. Its history entry is kept either way, so it can be re-shown later.
			if (this.CurrentDialog != null && this.CurrentDialog != dialogEntry.Screen && this.CurrentDialog.HideOnForegroundLost && !dialogEntry.Screen.IsPopup)
			{
				this.CurrentDialog.Hide(true);
			}
			this.dialogHistory.Push(dialogEntry);
			AddTransition(dialogEntry.Screen);
			if (dialogEntry.Screen.IsPopup)
			{
				priorityLayer.DarkenBG();
			}
			dialogEntry.Show();
			// Assigned after the check above, so that check still sees the outgoing dialog.
			this.CurrentDialog = dialogEntry.Screen;
			Signals.Get<DialogOpenedSignal>().Dispatch(dialogEntry.Screen);
		}

		private void AddTransition(IUIScreenController screen)
		{
			// Because this is a set, a screen already transitioning keeps a single entry, and one
			// finished event clears it.
			this.screensTransitioning.Add(screen);
			// The false argument makes the blocker activate without darkening.
			Signals.Get<BlockSignal>().Dispatch(false);
		}

		private void RemoveTransition(IUIScreenController screen)
		{
			this.screensTransitioning.Remove(screen);

			if (!this.ScreenTransitionInProgress)
			{
				Signals.Get<UnblockSignal>().Dispatch();
			}
		}
	}
}
