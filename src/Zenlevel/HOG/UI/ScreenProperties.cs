/*
 * An empty screen-properties type that implements IScreenProperties and adds no data of its own.
 */
namespace Zenlevel.HOG.UI
{
	public class ScreenProperties : IScreenProperties
	{

	}
}
