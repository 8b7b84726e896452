/*
 * Implements both ILogger and ILogHandler on one object tied to a single LogChannel, routing
 * errors, warnings and exceptions to HogLog under that channel. Every plain Log overload is empty,
 * so info-level output produces nothing. Tags and context objects are accepted but ignored
 * throughout.
 */
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.Logging
{
	public class HogLogger : ILogger, ILogHandler
	{
		private LogChannel channel;

		/// <summary>
		/// These auto-properties only store whatever is assigned, since nothing in this class reads
		/// them, so setting logEnabled or filterLogType has no effect on output.
		/// </summary>
		ILogHandler ILogger.logHandler { get; set; }

		bool ILogger.logEnabled { get; set; }

		LogType ILogger.filterLogType { get; set; }

		public HogLogger(LogChannel channel)
		{
			this.channel = channel;
		}

		/// <summary>
		/// Reports every type as allowed even though Log-level calls produce no output.
		/// </summary>
		bool ILogger.IsLogTypeAllowed(LogType logType)
		{
			return true;
		}

		void ILogger.Log(LogType logType, object message)
		{
		}

		void ILogger.Log(LogType logType, object message, Object context)
		{
		}

		void ILogger.Log(LogType logType, string tag, object message)
		{
		}

		void ILogger.Log(LogType logType, string tag, object message, Object context)
		{
		}

		void ILogger.Log(object message)
		{
		}

		void ILogger.Log(string tag, object message)
		{
		}

		void ILogger.Log(string tag, object message, Object context)
		{
		}

		/// <summary>
		/// The tag is ignored and message.ToString() is called directly, so a null message throws a
		/// NullReferenceException.
		/// </summary>
		void ILogger.LogError(string tag, object message)
		{
			HogLog.LogError(message.ToString(), channel);
		}

		void ILogger.LogError(string tag, object message, Object context)
		{
			HogLog.LogError(message.ToString(), channel);
		}

		void ILogger.LogException(System.Exception exception)
		{
			HogLog.LogError("EXCEPTION: " + exception.Message, channel);
		}

		void ILogHandler.LogException(System.Exception exception, Object context)
		{
			HogLog.LogError("EXCEPTION: " + exception.Message, channel);
		}

		/// <summary>
		/// string.Format throws a FormatException when the placeholders do not match args, and
		/// LogType.Log and Exception fall through the switch without output.
		/// </summary>
		void ILogger.LogFormat(LogType logType, string format, params object[] args)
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

		void ILogHandler.LogFormat(LogType logType, Object context, string format, params object[] args)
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

		void ILogger.LogWarning(string tag, object message)
		{
			HogLog.LogWarning(message.ToString(), channel);
		}

		void ILogger.LogWarning(string tag, object message, Object context)
		{
			HogLog.LogWarning(message.ToString(), channel);
		}
	}
}
