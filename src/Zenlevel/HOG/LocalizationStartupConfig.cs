/*
 * When LoadAllFiles is called, loads each localization file named in the serialized list as
 * HOGLocaExtensionFile, in list order. Each name is first mapped to a file name through
 * Utils.GetLocaFilename.
 */
using Zenlevel.Loca;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG
{
	/// <summary>
	/// ScriptableObject holding the configuration for Loca
	/// </summary>
	[CreateAssetMenu (menuName = "Loca/Localization Startup Config", fileName = "LocalizationStartupConfig")]
	public class LocalizationStartupConfig : ScriptableObject
	{
		[SerializeField]
		private List<string> locaFilesToLoadAtStartup;
		public List<string> LocaFilesToLoadAtStartup { get { return this.locaFilesToLoadAtStartup; } }

		public void LoadAllFiles ()
		{
			for (int i = 0; i < this.locaFilesToLoadAtStartup.Count; i++) {
				Localization.LoadFile<HOGLocaExtensionFile> (Utils.GetLocaFilename(this.locaFilesToLoadAtStartup [i]));
			}
		}
	}
}
