/*
 * Signal carrying an IStoryBeat, which StoryBeatComponent dispatches with itself to mark the
 * focused entry.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	public class StoryBeatSelectedSignal :
		Zenlevel.HOG.Messaging.ASignal<IStoryBeat>
	{
	}
}
