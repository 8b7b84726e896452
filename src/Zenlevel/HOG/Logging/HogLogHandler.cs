/*
 * A Unity ILogHandler bound to one LogChannel that forwards formatted errors and warnings, plus
 * exception messages, to HogLog. Every other log type, including Log and Assert, is discarded.
 */
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.Logging
{
	public class HogLogHandler : ILogHandler
	{
		private LogChannel channel;

		public HogLogHandler(LogChannel channel)
		{
			this.channel = channel;
		}

		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			string empty = string.Format(format, args);
			switch (logType)
			{
			case LogType.Error:
				HogLog.LogError(empty, channel);
				break;
			case LogType.Warning:
				HogLog.LogWarning(empty, channel);
				break;
			case LogType.Assert:
				break;
			}
		}

		public void LogException(System.Exception exception, Object context)
		{
			// Only the exception message is forwarded, not its type or stack trace.
			HogLog.LogError("EXCEPTION: " + exception.Message, channel);
		}
	}
}
