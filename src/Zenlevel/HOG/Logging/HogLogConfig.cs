/*
 * Keeps per-channel on/off flags, channel tags and colors for the HogLog logger as an asset, and
 * pushes them into HogLog's static settings. On enable it fills colors from HogLog.DefaultColors
 * if none are stored, resizes the flag list to match the LogChannel enum, rebuilds the tags and
 * then sends the selection to HogLog. SelectAll and SelectNone flip every flag and resend it.
 * Colors reach the logger only when SetLoggerColors is called.
 */
using System;
using System.Collections.Generic;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.Logging
{
	[CreateAssetMenu(fileName="HogLogConfig", menuName="Configuration/Custom HogLog Config")]
	public class HogLogConfig : ScriptableObject
	{
		/// <summary>
		/// Indexed by position in Enum.GetNames(typeof(LogChannel)), so flag i pairs with
		/// ChannelTags[i].
		/// </summary>
		public List<bool> CurrentChannels;

		public string[] ChannelTags;

		public Color[] CustomColors;

		public bool AlwaysShowErrors = true;

		public bool AlwaysShowWarnings = true;

		private Dictionary<int, string> activeChannels;

		private void OnEnable()
		{
			GetDefaultColors();
			// CacheChannels must run before UpdateLogger because GetSelectedChannels reads
			// ChannelTags by the same index as the flags.
			CacheChannels();
			UpdateLogger();
		}

		private void CacheChannels()
		{
			string[] names = Enum.GetNames(typeof(LogChannel));
			if (CurrentChannels == null)
			{
				CurrentChannels = new List<bool>(names.Length);
			}
			// Newly added enum members start enabled, and surplus flags are dropped from the end,
			// so existing flags keep their index.
			if (CurrentChannels.Count < names.Length)
			{
				for (int i = CurrentChannels.Count; i < names.Length; i++)
				{
					CurrentChannels.Add(true);
				}
			}
			else if (CurrentChannels.Count > names.Length)
			{
				int lastIndex = CurrentChannels.Count - 1;
				while (CurrentChannels.Count > names.Length)
				{
					CurrentChannels.RemoveAt(lastIndex);
					lastIndex--;
				}
			}
			// Rebuilt from the enum names on every enable, so a name "Audio" becomes the tag
			// "[Audio]".
			ChannelTags = new string[names.Length];
			for (int j = 0; j < names.Length; j++)
			{
				ChannelTags[j] = "[" + names[j] + "]";
			}
		}

		public void SelectAll()
		{
			for (int i = 0; i < CurrentChannels.Count; i++)
			{
				CurrentChannels[i] = true;
			}
			UpdateLogger();
		}

		public void SelectNone()
		{
			for (int i = 0; i < CurrentChannels.Count; i++)
			{
				CurrentChannels[i] = false;
			}
			UpdateLogger();
		}

		public void UpdateLogger()
		{
			HogLog.AlwaysShowErrors = AlwaysShowErrors;
			HogLog.AlwaysShowWarnings = AlwaysShowWarnings;
			HogLog.SetChannels(GetSelectedChannels());
		}

		private Dictionary<int, string> GetSelectedChannels()
		{
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			for (int i = 0; i < CurrentChannels.Count; i++)
			{
				if (CurrentChannels[i])
				{
					dictionary.Add(i, ChannelTags[i]);
				}
			}
			return dictionary;
		}

		public void GetDefaultColors()
		{
			// Colors already stored on the asset win, and defaults are parsed only when the array
			// is missing or empty.
			if (CustomColors != null && CustomColors.Length != 0)
			{
				return;
			}
			string[] defaultColors = HogLog.DefaultColors;
			CustomColors = new Color[defaultColors.Length];
			for (int i = 0; i < defaultColors.Length; i++)
			{
				// Takes the text between the first '=' and the next '>', so an entry shaped like
				// "<color=#336699>" yields "#336699".
				string text = defaultColors[i].Split('=')[1].Split('>')[0];
				CustomColors[i] = HogLogConfig.HexToColor(text);
			}
		}

		public void SetLoggerColors()
		{
			string[] array = new string[CustomColors.Length];
			for (int i = 0; i < CustomColors.Length; i++)
			{
				array[i] = HogLogConfig.ColorToHex(CustomColors[i]);
			}
			HogLog.SetChannelColors(array);
		}

		/// <summary>
		/// Strips "0x" and "#", then reads RRGGBB pairs plus an optional AA when eight digits
		/// remain, with alpha defaulting to 255; "#FF8000" gives (255, 128, 0, 255).
		/// </summary>
		public static Color HexToColor(string hex)
		{
			hex = hex.Replace("0x", string.Empty);
			hex = hex.Replace("#", string.Empty);
			byte a = byte.MaxValue;
			byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
			if (hex.Length == 8)
			{
				a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
			}
			return new Color32(r, g, b, a);
		}

		/// <summary>
		/// The Color argument converts implicitly to Color32 and alpha is dropped, so (255, 128, 0)
		/// becomes "FF8000".
		/// </summary>
		public static string ColorToHex(Color32 color)
		{
			string text = color.r.ToString("X2");
			text += color.g.ToString("X2");
			return text + color.b.ToString("X2");
		}
	}
}
