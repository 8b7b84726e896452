namespace Zenlevel.HOG.UI.Metagame
{
	/// <summary>
	/// Sent after the unlock fade completes and the original material is restored.
	/// </summary>
	public class StoryBeatUnlockedSignal :
		Zenlevel.HOG.Messaging.ASignal<IStoryBeat>
	{
		//Start sequence has finished, frontend can start unlock-the-next-beat mechanics
	}
}
