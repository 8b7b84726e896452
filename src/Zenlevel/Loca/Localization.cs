using System.Collections.Generic;

namespace Zenlevel.Loca
{
    /// <summary>
    /// Texts by loca id in the current language. Files add their ids to the shared table as they
    /// load; a text's parameters (e.g. "%name%") are replaced by the values given with the id.
    /// </summary>
    public static class Localization
    {
        private static readonly string[] languageCodes = { "en" };

        private static readonly Dictionary<string, LocaIdItem> locaIds = new Dictionary<string, LocaIdItem>();

        private static readonly List<ILocaExtensionFile> files = new List<ILocaExtensionFile>();

        private static Locale.Language language;

        /// <summary>
        /// Code of the current language, the last part of every loca file name.
        /// </summary>
        public static string LanguageCode { get; private set; }

        /// <summary>
        /// Empties the table and forgets the loaded files.
        /// </summary>
        public static void Initialize(string fileExtension, string filePath)
        {
            locaIds.Clear();
            files.Clear();
        }

        /// <summary>
        /// Without force, setting the current language again does nothing. reloadFiles loads the
        /// files already loaded again, in the new language.
        /// </summary>
        public static void SetLanguage(Locale.Language newLanguage, bool reloadFiles, bool force)
        {
            if (!force && newLanguage == language)
                return;
            language = newLanguage;
            LanguageCode = languageCodes[(int)newLanguage];
            if (reloadFiles)
                files.ForEach(file => file.ReLoadFile());
        }

        public static void LoadFile<T>(string filename) where T : ILocaExtensionFile, new()
        {
            T file = new T();
            files.Add(file);
            file.LoadFile(filename, locaIds);
        }

        public static bool HasKey(string locaId)
        {
            return files.Exists(file => file.HasId(locaId));
        }

        /// <summary>
        /// The table's item for the id; added empty when no file has loaded it yet, so it gets its
        /// value when one does.
        /// </summary>
        public static LocaIdItem GetReference(string locaId)
        {
            LocaIdItem item;
            if (!locaIds.TryGetValue(locaId, out item))
            {
                item = new LocaIdItem();
                locaIds.Add(locaId, item);
            }
            return item;
        }

        /// <summary>
        /// Returns the id itself while no text is loaded for it.
        /// </summary>
        public static string GetLocaText(this string locaId, params KeyValuePair<string, string>[] parameters)
        {
            LocaIdItem item;
            if (string.IsNullOrEmpty(locaId) || !locaIds.TryGetValue(locaId, out item) || !item.HasValue())
                return locaId;
            string text = item.Value;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                    text = text.Replace(parameter.Key, parameter.Value);
            }
            return text;
        }
    }
}
