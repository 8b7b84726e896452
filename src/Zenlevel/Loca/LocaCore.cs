/*
 * Delegates for a loaded loca id value and for a language change, plus a contract for extension
 * files that load into a shared id dictionary.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Zenlevel.Loca
{
    public delegate void LocaIdLoaded(string locaId, string value);
    public delegate void LanguageChanged(Locale.Language language);

    public interface ILocaExtensionFile
    {
        void LoadFile(string filename, Dictionary<string, LocaIdItem> globalLocaIds);

        bool HasId(string locaId);

        void ReLoadFile();
    }
}
