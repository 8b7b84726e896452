// Stand-in for FMOD Studio's handles (FMOD.RESULT, FMOD.Studio banks, events, VCAs): they keep their state, nothing is audible.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace FMOD
{
    /// <summary>
    /// Only three of FMOD's result codes exist here, so their integer values do not match FMOD's.
    /// </summary>
    public enum RESULT { OK, ERR_EVENT_NOTFOUND, ERR_FILE_NOTFOUND }
}

namespace FMOD.Studio
{
    /// <summary>
    /// Only PLAYING and STOPPED exist here, so STOPPED is 1. FMOD also reports STARTING, STOPPING
    /// and SUSTAINING, and numbers its states differently.
    /// </summary>
    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    /// <summary>A bank's text lists what it holds, one path a line ("event:/..", "snapshot:/..", "vca:/.."); an event
    /// may be followed by a tab and its length in ms, without one it plays until stopped.</summary>
    public class Bank
    {
        internal readonly Dictionary<string, int> events = new Dictionary<string, int>();
        internal readonly Dictionary<Guid, string> ids = new Dictionary<Guid, string>();
        internal readonly HashSet<string> vcas = new HashSet<string>();
        internal bool loaded = true;

        internal Bank(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Trim().Split('\t');
                if (parts[0].StartsWith("vca:/"))
                {
                    vcas.Add(parts[0]);
                }
                else if (parts[0].StartsWith("event:/") || parts[0].StartsWith("snapshot:/"))
                {
                    events[parts[0]] = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
                    ids[IdOf(parts[0])] = parts[0];
                }
            }
        }

        /// <summary>
        /// A GUID here is the MD5 hash of the event's path. It is not the GUID that FMOD Studio
        /// stores in a real bank, so GUIDs taken from real projects will not be found.
        /// </summary>
        internal static Guid IdOf(string path)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(path)));
            }
        }

        public RESULT getEventList(out EventDescription[] array)
        {
            array = events.Keys.Where(p => p.StartsWith("event:/")).Select(p => new EventDescription(p)).ToArray();
            return RESULT.OK;
        }
    }

    public class EventDescription
    {
        readonly string path;

        internal EventDescription(string path)
        {
            this.path = path;
        }

        public RESULT getPath(out string path)
        {
            path = this.path;
            return RESULT.OK;
        }
    }

    /// <summary>Plays on the unscaled clock: the timeline runs from start until its length is reached or it is stopped.</summary>
    public class EventInstance
    {
        readonly Bank bank;
        readonly int length;
        bool playing;
        bool released;
        double position;
        float anchor;

        internal EventInstance(Bank bank, int length)
        {
            this.bank = bank;
            this.length = length;
        }

        void Advance()
        {
            float now = Time.unscaledTime;
            if (playing)
            {
                position += (now - anchor) * 1000.0;
                if (length > 0 && position >= length)
                {
                    playing = false;
                    position = 0;
                }
            }
            anchor = now;
        }

        public bool isValid()
        {
            Advance();
            return bank.loaded && (playing || !released);
        }

        public RESULT start()
        {
            Advance();
            if (playing)
            {
                position = 0;
            }
            playing = true;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            // mode is ignored, so ALLOWFADEOUT stops at once and resets the position. FMOD lets
            // the event fade out through the STOPPING state first.
            playing = false;
            position = 0;
            return RESULT.OK;
        }

        public RESULT release()
        {
            released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            Advance();
            state = playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>A parameter only shapes the sound, and nothing is audible here.</summary>
        public RESULT setParameterValue(string name, float value)
        {
            return RESULT.OK;
        }

        public RESULT setTimelinePosition(int position)
        {
            Advance();
            this.position = position;
            return RESULT.OK;
        }
    }

    public class VCA
    {
        float volume = 1f;

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = finalvolume = this.volume;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }
    }

    /// <summary>The studio system: the loaded banks and the VCAs they define.</summary>
    public class System
    {
        internal readonly Dictionary<string, Bank> banks = new Dictionary<string, Bank>();
        readonly Dictionary<string, VCA> vcas = new Dictionary<string, VCA>();

        public RESULT getBank(string path, out Bank bank)
        {
            return banks.TryGetValue(path.Replace("bank:/", ""), out bank) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT unloadAll()
        {
            foreach (string name in banks.Keys.ToList())
            {
                Unload(name);
            }
            return RESULT.OK;
        }

        internal void Load(string name, string text)
        {
            if (!banks.ContainsKey(name))
            {
                banks[name] = new Bank(text);
            }
        }

        internal void Unload(string name)
        {
            Bank bank;
            if (banks.TryGetValue(name, out bank))
            {
                bank.loaded = false;
                banks.Remove(name);
            }
        }

        internal EventInstance CreateInstance(Guid id)
        {
            foreach (Bank bank in banks.Values)
            {
                string path;
                if (bank.ids.TryGetValue(id, out path))
                {
                    return new EventInstance(bank, bank.events[path]);
                }
            }
            return null;
        }

        internal VCA GetVCA(string path)
        {
            VCA vca = null;
            if (banks.Values.Any(b => b.vcas.Contains(path)) && !vcas.TryGetValue(path, out vca))
            {
                vcas[path] = vca = new VCA();
            }
            return vca;
        }
    }
}
