/*
 * Signals carrying a dialog controller: DialogUILayer dispatches the opened one from DoShow and
 * the closed one when a dialog's out-transition finishes.
 */
namespace Zenlevel.HOG.UI
{
	using Zenlevel.HOG.Messaging;

	public class DialogOpenedSignal : Messaging.ASignal<IDialogScreenController>
	{

	}
	
	public class DialogClosedSignal : Messaging.ASignal<IDialogScreenController>
	{

	}
}
