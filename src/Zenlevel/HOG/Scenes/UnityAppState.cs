/*
 * Declares scene-loading signals that carry a string, with a float added for progress.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Scenes
{
	public class SceneLoadStartedSignal : ASignal<string>
	{
	}

	public class SceneLoadFinishedSignal : ASignal<string>
	{
	}

	public class SceneLoadProgressSignal : ASignal<string, float>
	{
	}
}
