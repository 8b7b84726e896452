using System;
using System.Collections.Generic;
using System.Linq;
using Zenlevel.HOG.Logging;
using UnityEngine;

namespace Zenlevel.Logging
{
	/// <summary>
	/// The game's log. A message on a channel (a LogChannel value, -1 for none) is printed only
	/// while that channel is enabled, prefixed with the channel's tag in the channel's colour.
	/// Plain logs are printed in debug builds only, LogRelease also in release builds, warnings and
	/// errors in every build.
	/// </summary>
	public static class HogLog
	{
		#region channels

		public enum Filter
		{
			Quest = (int)LogChannel.Quests
		}

		/// <summary>
		/// Errors and warnings of a suppressed channel are printed anyway while these are set.
		/// </summary>
		public static bool AlwaysShowErrors = true;

		public static bool AlwaysShowWarnings = true;

		/// <summary>
		/// One colour tag per LogChannel, in the enum's order.
		/// </summary>
		public static readonly string[] DefaultColors =
		{
			"<color=#2E7D32>", "<color=#1565C0>", "<color=#6A1B9A>", "<color=#00838F>", "<color=#EF6C00>",
			"<color=#283593>", "<color=#558B2F>", "<color=#AD1457>", "<color=#4E342E>", "<color=#00695C>",
			"<color=#9E9D24>", "<color=#0277BD>", "<color=#C62828>", "<color=#F9A825>", "<color=#7B1FA2>",
			"<color=#37474F>", "<color=#D84315>", "<color=#827717>", "<color=#5D4037>", "<color=#3949AB>",
			"<color=#00897B>", "<color=#8E24AA>"
		};

		private static string[] channelColors = DefaultColors;

		/// <summary>
		/// The enabled channels with their tags; every channel until a configuration sets them.
		/// </summary>
		private static Dictionary<int, string> channels = Enum.GetValues(typeof(LogChannel)).Cast<LogChannel>()
			.ToDictionary(c => (int)c, c => "[" + c + "]");

		public static void SetChannels(Dictionary<int, string> enabledChannels)
		{
			channels = enabledChannels;
		}

		/// <summary>
		/// Takes one hex colour (RRGGBB) per channel.
		/// </summary>
		public static void SetChannelColors(string[] colors)
		{
			channelColors = colors.Select(c => "<color=#" + c + ">").ToArray();
		}

		public static void EnableChannel(int channel, string name)
		{
			channels[channel] = "[" + name + "]";
		}

		public static void SuppressChannel(int channel)
		{
			channels.Remove(channel);
		}

		#endregion

		#region logging

		public static void Log(string message, int channel = -1)
		{
			Write(LogType.Log, message, channel, false);
		}

		public static void Log(string message, LogChannel channel)
		{
			Write(LogType.Log, message, (int)channel, false);
		}

		public static void Log(string message, Filter filter)
		{
			Write(LogType.Log, message, (int)filter, false);
		}

		public static void Log(string message, LogLevel level)
		{
			Write(level == LogLevel.WARN ? LogType.Warning : LogType.Log, message, -1, false);
		}

		public static void LogRelease(string message, LogChannel channel)
		{
			Write(LogType.Log, message, (int)channel, true);
		}

		public static void LogWarning(string message, int channel = -1)
		{
			Write(LogType.Warning, message, channel, false);
		}

		public static void LogWarning(string message, LogChannel channel)
		{
			Write(LogType.Warning, message, (int)channel, false);
		}

		public static void LogError(string message, int channel = -1)
		{
			Write(LogType.Error, message, channel, false);
		}

		public static void LogError(string message, LogChannel channel)
		{
			Write(LogType.Error, message, (int)channel, false);
		}

		private static void Write(LogType type, string message, int channel, bool release)
		{
			if (type == LogType.Log && !release && !Debug.isDebugBuild)
			{
				return;
			}
			if (channel >= 0)
			{
				string tag;
				if (!channels.TryGetValue(channel, out tag))
				{
					if (!(type == LogType.Error && AlwaysShowErrors) && !(type == LogType.Warning && AlwaysShowWarnings))
					{
						return;
					}
					tag = "[" + (LogChannel)channel + "]";
				}
				string color = channel < channelColors.Length ? channelColors[channel] : "<color=#000000>";
				message = color + tag + "</color> " + message;
			}
			switch (type)
			{
			case LogType.Error:
				Debug.LogError(message);
				break;
			case LogType.Warning:
				Debug.LogWarning(message);
				break;
			default:
				Debug.Log(message);
				break;
			}
		}

		#endregion
	}
}
