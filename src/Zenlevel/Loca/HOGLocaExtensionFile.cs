using System.Collections.Generic;
using Zenlevel.AssetBundle;

namespace Zenlevel.Loca
{
    /// <summary>
    /// A loca file read from the HOGLocaAsset of the same name in the asset bundles; its ids join
    /// the shared table once the asset has loaded.
    /// </summary>
    public class HOGLocaExtensionFile : ILocaExtensionFile
    {
        private readonly HashSet<string> ids = new HashSet<string>();
        private string filename;
        private Dictionary<string, LocaIdItem> globalLocaIds;

        public void LoadFile(string filename, Dictionary<string, LocaIdItem> globalLocaIds)
        {
            this.filename = filename;
            this.globalLocaIds = globalLocaIds;
            // Null when no bundle holds the asset; LoadAssetPrefab has logged it then.
            var loadCall = AssetBundleManager.LoadAssetPrefab<HOGLocaAsset>(filename);
            if (loadCall != null)
                loadCall.OnLoaded += OnAssetLoaded;
        }

        public bool HasId(string locaId)
        {
            return ids.Contains(locaId);
        }

        /// <summary>
        /// Loads the file again in the current language, whose code ends the file name.
        /// </summary>
        public void ReLoadFile()
        {
            LoadFile(filename.Substring(0, filename.LastIndexOf('_') + 1) + Localization.LanguageCode, globalLocaIds);
        }

        private void OnAssetLoaded(string name, HOGLocaAsset asset)
        {
            for (int i = 0; i < asset.Ids.Length; i++)
            {
                LocaIdItem item;
                if (!globalLocaIds.TryGetValue(asset.Ids[i], out item))
                    globalLocaIds[asset.Ids[i]] = item = new LocaIdItem();
                item.Value = asset.Texts[i];
                ids.Add(asset.Ids[i]);
            }
        }
    }
}
