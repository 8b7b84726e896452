using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.UI.Metagame
{
	/// <summary>
	/// Only the component holding this exact beat instance reacts.
	/// </summary>
	public class StoryBeatUnlockSignal :
		Zenlevel.HOG.Messaging.ASignal<StoryBeat>
	{
		//Starts sequence to unlock and launch the start-animations
	}
}
