/*
 * Gathers tracked events as JSON strings and sends them from Update, with at most one HTTP post in
 * flight. Instance creates, on first use, a GameObject that survives scene loads and carries the
 * single component. Initialize sets whether tracking is on and supplies the online check, and Run
 * opens the gate. Events tracked before Run stay queued and go out with the first post. Scheduled
 * events are ticked every frame and add their current JSON each time they report due.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Net.Zenlevel
{
    /// <summary>
    /// Tracked events are queued as JSON. Once Run has been called, the queue is posted as one JSON
    /// array to Url whenever the online status provider reports online; a failed post keeps the
    /// events and is retried after a delay.
    /// </summary>
    public class EventStream : MonoBehaviour
    {
        private const float RetryDelay = 5f;

        /// <summary>
        /// Shared by every instance, and each post reuses it.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        private static EventStream instance;

        private readonly List<string> queue = new List<string>();
        private readonly List<EventStreamBasicEvent> scheduled = new List<EventStreamBasicEvent>();
        private bool trackingEnabled = true;
        private bool running;
        private IOnlineStatusProvider onlineStatusProvider;
        /// <summary>
        /// The post in flight, or null; Update checks it each frame instead of awaiting it.
        /// </summary>
        private Task<HttpResponseMessage> pendingPost;
        /// <summary>
        /// How many queue entries the post carried, so a success removes only those: with 3 sent
        /// and 2 tracked meanwhile, RemoveRange(0, 3) leaves the 2 new ones queued.
        /// </summary>
        private int pendingCount;
        private float nextPostTime;

        #region Public
        public static EventStream Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("EventStream");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<EventStream>();
                }
                return instance;
            }
        }

        public ILogger Logger { get; set; } = Debug.unityLogger;

        public int ContextPid { get; set; }

        public string ContextUid { get; set; }

        /// <summary>
        /// Address of the tracking server the events are posted to.
        /// </summary>
        public string Url { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// When disabled, tracked events are dropped and nothing is posted.
        /// </summary>
        public void Initialize(bool enabled, IOnlineStatusProvider onlineStatusProvider)
        {
            trackingEnabled = enabled;
            this.onlineStatusProvider = onlineStatusProvider;
        }

        public void Track(EventStreamBasicEvent evt)
        {
            if (trackingEnabled)
            {
                queue.Add(evt.ToJson(ContextPid, ContextUid));
            }
        }

        public void Schedule(EventStreamBasicEvent evt)
        {
            scheduled.Add(evt);
        }

        public void Run()
        {
            running = true;
        }
        #endregion

        #region Sending
        private void Update()
        {
            // Scheduled events are never taken out of this list, so each keeps ticking for the
            // component's life; Track still drops them while tracking is disabled.
            for (int i = 0; i < scheduled.Count; i++)
            {
                if (scheduled[i].Tick(Time.unscaledDeltaTime))
                {
                    Track(scheduled[i]);
                }
            }

            if (pendingPost != null)
            {
                if (!pendingPost.IsCompleted)
                {
                    // No second post starts while one is pending; the scheduled ticks above still
                    // ran this frame.
                    return;
                }
                FinishPost();
            }

            if (running && trackingEnabled && queue.Count > 0 && Time.unscaledTime >= nextPostTime && !string.IsNullOrEmpty(Url)
                && onlineStatusProvider != null && onlineStatusProvider.IsOnline)
            {
                pendingCount = queue.Count;
                string body = "[" + string.Join(",", queue) + "]";
                pendingPost = httpClient.PostAsync(Url, new StringContent(body, Encoding.UTF8, "application/json"));
            }
        }

        private void FinishPost()
        {
            if (pendingPost.Status == TaskStatus.RanToCompletion && pendingPost.Result.IsSuccessStatusCode)
            {
                queue.RemoveRange(0, pendingCount);
            }
            else
            {
                string reason = pendingPost.IsFaulted ? pendingPost.Exception.GetBaseException().Message
                    : pendingPost.IsCanceled ? "timed out" : pendingPost.Result.StatusCode.ToString();
                Logger.LogWarning("EventStream", "Posting events failed: " + reason);
                // The queue is left whole, and Update's time check holds the next post back for
                // RetryDelay seconds.
                nextPostTime = Time.unscaledTime + RetryDelay;
            }
            pendingPost = null;
        }
        #endregion
    }
}
