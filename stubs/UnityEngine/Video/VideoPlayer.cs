// Stand-in for Unity's UnityEngine.Video.VideoPlayer: nothing is decoded or shown; a played video runs a short fixed time on the player loop, then reaches its loop point.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>How long every video plays, as none is decoded to learn its length.</summary>
        internal const float Length = 1f;

        private static readonly List<VideoPlayer> playing = new List<VideoPlayer>();

        [SerializeField] private string m_Url = "";
        [SerializeField] private float m_TargetCameraAlpha = 1f;
        private float time;

        static VideoPlayer()
        {
            EngineLoop.OnReset += playing.Clear;
        }

        public event EventHandler loopPointReached;

        public string url { get { return m_Url; } set { m_Url = value; } }
        public float targetCameraAlpha { get { return m_TargetCameraAlpha; } set { m_TargetCameraAlpha = value; } }

        public void Play()
        {
            if (!playing.Contains(this)) playing.Add(this);
            Internal.FrameHook.Ensure();
        }

        public void Stop()
        {
            playing.Remove(this);
            time = 0f;
        }

        /// <summary>Each frame, on real time: enabled players of active objects advance; one at its end stops and raises loopPointReached.</summary>
        internal static void Advance()
        {
            foreach (var v in playing.ToArray())
            {
                if (v == null) { playing.Remove(v); continue; }
                if (!v.isActiveAndEnabled) continue;
                v.time += Time.unscaledDeltaTime;
                if (v.time < Length) continue;
                v.Stop();
                v.loopPointReached?.Invoke(v);
            }
        }
    }
}
