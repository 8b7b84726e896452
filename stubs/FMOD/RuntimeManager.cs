// Stand-in for FMOD's Unity integration (FMODUnity.RuntimeManager): banks load into the studio system stand-in, nothing is audible.
using System;
using System.IO;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class SystemNotInitializedException : Exception
    {
    }

    public class BankLoadException : Exception
    {
        public BankLoadException(string path, RESULT result) : base(string.Format("could not load bank '{0}': {1}", path, result))
        {
        }
    }

    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path) : base("event not found: " + path)
        {
        }
    }

    public static class RuntimeUtils
    {
        /// <summary>Loads the native libraries in order in Unity; there are none here.</summary>
        public static void EnforceLibraryOrder()
        {
        }
    }

    public static class RuntimeManager
    {
        static FMOD.Studio.System studioSystem = new FMOD.Studio.System();

        public static bool[] HasListener = new bool[8];

        /// <summary>The stand-in's own: whether MuteAllEvents last muted everything.</summary>
        public static bool Muted { get; private set; }

        static RuntimeManager()
        {
            EngineLoop.OnReset += () =>
            {
                studioSystem = new FMOD.Studio.System();
                HasListener = new bool[8];
                Muted = false;
            };
        }

        public static FMOD.Studio.System StudioSystem
        {
            get { return studioSystem; }
        }

        /// <summary>Nothing is positioned in 3D here, so the listener needs no place.</summary>
        public static void SetListenerLocation(int listenerIndex, GameObject gameObject, Component rigidBody = null)
        {
        }

        /// <summary>Reads the bank "name.bank" from the streaming assets folder.</summary>
        public static void LoadBank(string bankName, bool loadSamples = false)
        {
            string path = Path.Combine(Application.streamingAssetsPath, bankName + ".bank");
            if (!File.Exists(path))
            {
                throw new BankLoadException(path, RESULT.ERR_FILE_NOTFOUND);
            }
            studioSystem.Load(bankName, File.ReadAllText(path));
        }

        /// <summary>The asset's text is the bank.</summary>
        public static void LoadBank(TextAsset asset, bool loadSamples = false)
        {
            studioSystem.Load(asset.name, asset.text);
        }

        public static void UnloadBank(string bankName)
        {
            studioSystem.Unload(bankName);
        }

        /// <summary>Banks load at once here, so none is ever pending.</summary>
        public static bool AnyBankLoading()
        {
            return false;
        }

        public static void WaitForAllLoads()
        {
        }

        public static Guid PathToGUID(string path)
        {
            foreach (Bank bank in studioSystem.banks.Values)
            {
                if (bank.events.ContainsKey(path))
                {
                    return Bank.IdOf(path);
                }
            }
            throw new EventNotFoundException(path);
        }

        public static EventInstance CreateInstance(Guid guid)
        {
            EventInstance instance = studioSystem.CreateInstance(guid);
            if (instance == null)
            {
                throw new EventNotFoundException(guid.ToString("B"));
            }
            return instance;
        }

        /// <summary>No instance is attached to a GameObject here, so there is nothing to detach.</summary>
        public static void DetachInstanceFromGameObject(EventInstance instance)
        {
        }

        public static void MuteAllEvents(bool muted)
        {
            Muted = muted;
        }

        public static bool TryGetVCA(string path, out VCA vca)
        {
            vca = studioSystem.GetVCA(path);
            return vca != null;
        }
    }
}
