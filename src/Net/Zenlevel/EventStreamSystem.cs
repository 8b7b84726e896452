namespace Net.Zenlevel
{
    /// <summary>
    /// Base of every tracked event. The name given to the constructor is the event's identifier in
    /// the stream; the context and the time are stamped when the event is tracked.
    /// </summary>
    [System.Serializable]
    public class EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        private string event_name;
        [UnityEngine.SerializeField]
        private int pid;
        [UnityEngine.SerializeField]
        private string uid;
        [UnityEngine.SerializeField]
        private long ts;

        public EventStreamBasicEvent(string name)
        {
            event_name = name;
        }

        internal string ToJson(int pid, string uid)
        {
            this.pid = pid;
            this.uid = uid;
            ts = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return UnityEngine.JsonUtility.ToJson(this);
        }

        /// <summary>
        /// Called once a frame while the event is scheduled; true when it is due to be tracked.
        /// </summary>
        internal virtual bool Tick(float unscaledDeltaTime)
        {
            return false;
        }
    }

    /// <summary>
    /// Scriptable asset a game derives from to hold its own context fields.
    /// </summary>
    public class EventStreamContext : UnityEngine.ScriptableObject
    {
    }

    /// <summary>
    /// Payload for "hardware_statistics": the device's system and screen.
    /// </summary>
    [System.Serializable]
    public class EventStreamHardwareStatiticsEvt : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string os = System.Environment.OSVersion.ToString();
        [UnityEngine.SerializeField]
        public int processor_count = System.Environment.ProcessorCount;
        [UnityEngine.SerializeField]
        public int screen_width = UnityEngine.Screen.width;
        [UnityEngine.SerializeField]
        public int screen_height = UnityEngine.Screen.height;
        [UnityEngine.SerializeField]
        public float dpi = UnityEngine.Screen.dpi;

        public EventStreamHardwareStatiticsEvt() : base("hardware_statistics")
        {
        }
    }

    /// <summary>
    /// Payload for "login"; type tells the kind of login.
    /// </summary>
    [System.Serializable]
    public class EventStreamLoginEvt : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int type;

        public EventStreamLoginEvt(int type) : base("login")
        {
            this.type = type;
        }
    }

    /// <summary>
    /// Payload for "fps": once scheduled, it is tracked every given number of frames with the
    /// average frame rate over them.
    /// </summary>
    [System.Serializable]
    public class EventStreamFPSEvt : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int fps;

        private int frames;
        private int frameCount;
        private float elapsed;

        public EventStreamFPSEvt(int frames) : base("fps")
        {
            this.frames = frames;
        }

        internal override bool Tick(float unscaledDeltaTime)
        {
            frameCount++;
            elapsed += unscaledDeltaTime;
            if (frameCount < frames || elapsed <= 0f)
            {
                return false;
            }
            fps = UnityEngine.Mathf.RoundToInt(frameCount / elapsed);
            frameCount = 0;
            elapsed = 0f;
            return true;
        }
    }
}
