namespace Zenlevel.Logging
{
	/// <summary>
	/// Severity of a message logged without a channel.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		WARN
	}
}
