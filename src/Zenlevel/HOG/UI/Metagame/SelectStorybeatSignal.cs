/*
 * Signal with an int and a bool payload, which StoryBeatComponent reads as a beat index and an
 * unlock flag.
 */
namespace Zenlevel.HOG.UI.Metagame { 
	
	public class SelectStorybeatSignal :
		Zenlevel.HOG.Messaging.ASignal<int, bool>
	{
	}
}
