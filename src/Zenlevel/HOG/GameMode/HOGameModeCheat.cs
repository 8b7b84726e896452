/*
 * Adds a cheat menu button that dispatches DebugAskAllHiddenObjectsSignal, with no payload, when
 * pressed.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
	internal class HOGameModeCheat : Zenlevel.HOG.CheatMenu.CheatMenu.Item
	{
		[Zenlevel.HOG.CheatMenu.CheatMenu.Button("Ask for all hidden objects")]
		public void AskAllItems()
		{
			Signals.Get<DebugAskAllHiddenObjectsSignal>().Dispatch();
		}
	}
}
