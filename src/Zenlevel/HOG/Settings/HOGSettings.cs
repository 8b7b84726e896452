/*
 * Thin wrapper over PlayerPrefs that adds a type prefix to each key, so a bool and a float saved
 * under the same name never collide. The public constants are the setting names passed as keys.
 */
using System;
using Zenlevel.HOG.Messaging;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Zenlevel.HOG.Settings
{
    public static class HOGSettings
    {
        private const string BOOL_PREFIX = "b_";
        private const string STRING_PREFIX = "s_";
        private const string INTEGER_PREFIX = "i_";
        private const string FLOAT_PREFIX = "f_";

        public const string MUSIC_ON = "settings_music_on";
        public const string SFX_ON = "settings_sfx_on";
        public const string DOWNLOAD_3G = "settings_3g_download";
        public const string PLAY_INTRO_VIDEO = "play_intro_video";
        public const string CAMERA_SPEED = "camera_speed";

        public static bool GetBool(string key, bool defaultValue)
        {
            // Bools are stored as 1 or 0. Convert.ToBoolean maps any nonzero stored value to true,
            // and the default becomes 1 or 0 the same way.
            return Convert.ToBoolean(PlayerPrefs.GetInt(BOOL_PREFIX + key, defaultValue ? 1 : 0));
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(BOOL_PREFIX + key, value ? 1 : 0);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return PlayerPrefs.GetFloat(FLOAT_PREFIX + key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(FLOAT_PREFIX + key, value);
        }
    }
}
