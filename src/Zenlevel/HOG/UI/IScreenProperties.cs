namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// Marker for the options a screen is shown with.
	/// </summary>
	public interface IScreenProperties
	{
	}
}
