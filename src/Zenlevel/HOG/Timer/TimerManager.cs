using UnityEngine;

#if NETFX_CORE
using TPL = System.Threading.Tasks;
#endif

using Object = System.Object;
using Environment = System.Environment;
using Int64 = System.Int64;
using IDisposable = System.IDisposable;
using Attribute = System.Attribute;
using Enum = System.Enum;
using AttributeUsageAttribute = System.AttributeUsageAttribute;
using DateTime = System.DateTime;
using DateTimeKind = System.DateTimeKind;
using BinaryReader = System.IO.BinaryReader;
using BinaryWriter = System.IO.BinaryWriter;
using File = System.IO.File;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
using Stream = System.IO.Stream;
using FileInfo = System.IO.FileInfo;
using SearchOption = System.IO.SearchOption;
using Queue = System.Collections.Queue;
using ICollection = System.Collections.ICollection;
using AccessViolationException = System.AccessViolationException;
using ArgumentNullException = System.ArgumentNullException;
using ArgumentException = System.ArgumentException;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;
using ArithmeticException = System.ArithmeticException;
using ArrayTypeMismatchException = System.ArrayTypeMismatchException;
using Exception = System.Exception;
using FormatException = System.FormatException;
using IndexOutOfRangeException = System.IndexOutOfRangeException;
using InvalidCastException = System.InvalidCastException;
using InvalidOperationException = System.InvalidOperationException;
using NullReferenceException = System.NullReferenceException;
using OutOfMemoryException = System.OutOfMemoryException;
using OverflowException = System.OverflowException;
using Random = UnityEngine.Random;
using StackOverflowException = System.StackOverflowException;
using FlagsAttribute = System.FlagsAttribute;

using Debug = UnityEngine.Debug;

using System;
using System.Net;
using System.Net.Sockets;
using Zenlevel.Logging;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using System.Collections.Generic;
using Zenlevel.HOG.Tracking;
using System.Threading;
using System.Text;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Transactions;

namespace Zenlevel.HOG.Timer
{
    public class TimerManager : ASingleton<TimerManager>, IHOGInitializable
    {
        private const string NTP_TIME_SERVER = "time.nist.gov";
        private const string PLAYERPREFS_LASTSERVERSYNC = "_bpHOGLastSS";
        private const int UPDATE_SERVER_TIMER_INTERVAL_MS = 1000 * 60 * 5;

        public long CurrentTimeInMs { get { return currentTimeInMS; } }
        public bool IsGamePaused { get { return hogTimeScale == 0; } }

        public static float TimeScale { get { return ASingleton<TimerManager>.Instance.hogTimeScale; } }   //NOTE: Time.timeScale is also an option, but can be changed by player/designer errors
        public static float ElapsedGameTime { get { return ASingleton<TimerManager>.Instance.totalElapsedGameTime; } }   

        private readonly Dictionary<int, InternalTimer> timers = new Dictionary<int, InternalTimer>();
        private readonly HashSet<int> tbRemoved = new HashSet<int>();
        private ITimedExtension[] extensions;

        private bool initialized;
        private bool wasPaused;
        private bool fallback = true;
        private bool waitingBatman;

        private long lastLocalTick= 0;
        private long lastServerSyncTick = 0;
        private long lastServerTime = 0;
        private long currentTimeInMS;
        private float lastTimeScale = -1f;
        private float hogTimeScale = 1f;
        private float totalElapsedGameTime;
        private float cummulatedUpdateTime;

        private Thread serverSyncThread;

        public void Initialize()
        {
            Initialize(new Type[]{typeof(TimedRewardsExtension)});
        }

        public void Initialize(Type[] extensionClasses = null)
        {
            totalElapsedGameTime = 0;
            // Retrieve lastServer sync ticks value
            if(PlayerPrefs.HasKey(PLAYERPREFS_LASTSERVERSYNC))
            {
                lastServerSyncTick = Convert.ToInt64(PlayerPrefs.GetString(PLAYERPREFS_LASTSERVERSYNC));
            }

            //Get time from pool
            UnbiasedTime.Instance.Now();
            UpdateTime(true);

            //Recover timers from last session
            List<InternalTimer> readyTimers = RecoverTimers();

            //Initialize extensions
            InitExtensions(extensionClasses);

            //All readyTimers should be restarted from the recovering time
            for (int i = 0; i < readyTimers.Count; i++)
            {
                readyTimers[i].Restart(currentTimeInMS);
            }

            fallback = true;
            Signals.Get<SeverTimerUpdateSignal>().AddListener(UpdateTimeBatmanCallback);
            initialized = true;
        }

        private void InitExtensions(IList<Type> extensionClasses)
        {
            if (extensionClasses == null)
            {
                return;
            }

            extensions = new ITimedExtension[extensionClasses.Count];

            for (int i = 0; i < extensionClasses.Count; i++)
            {
                ITimedExtension extension = (ITimedExtension)Activator.CreateInstance(extensionClasses[i]);
                extensions[i] = extension;
                extension.Initialize();
            }

        }

        private List<InternalTimer> RecoverTimers()
        {
            ItemDatabase itemDatabase = ModelManager.Instance.ItemDatabase;

            Dictionary<int, PlayerProfileItem> timers = ModelManager.Instance.Player.GetAllInventoryItemsById(PlayerInventoryType.Timers);

            List<InternalTimer> createdTimers = new List<InternalTimer>();

            foreach (var entry in timers)
            {
                Item item;
                if (itemDatabase.TryGetItemById(entry.Value.Id, out item) && item is ITimedItem)
                {
                    var timedItemPack = (ITimedItem)item;

                    InternalTimer timer = new InternalTimer(entry.Value.Id, timedItemPack.TimerType, timedItemPack.TimerSaveToProfile, timedItemPack.TimerDurationInSec * 1000, entry.Value.Qtty);

                    //Registration of this timer allows automatic management of its state updates
                    RegisterTimer(timer);

                    createdTimers.Add(timer);
                }

            }
            return createdTimers;
        }

        private Timer RegisterTimer(InternalTimer timer)
        {
            timer.OnStateChanging += OnTimerStateChanging;
            timers[timer.Id] = timer;

            return timer;
        }

        private void OnTimerStateChanging(Timer timer)
        {
            switch (timer.State)
            {
                case TimerState.Starting:
                        
                    if(timer.Type == TimerType.Scheduled && timer.IsDone) //We have started a timer that is already done, that means it will be updated to start anew
                    {
                        Signals.Get<TimerRestartingSignal>().Dispatch(timer);
                    }
                    else
                    {
                        Signals.Get<TimerStartingSignal>().Dispatch(timer, timer.Type);
                    }

                    SaveTimer(timer);
                    break;

                case TimerState.Skipping:
                    Signals.Get<TimerSkippingSignal>().Dispatch(timer);
                    break;

                    
                case TimerState.Finished:
                    Signals.Get<TimerFinishedSignal>().Dispatch(timer);
                    break;

                case TimerState.Stopped:
                    Signals.Get<TimerStoppedSignal>().Dispatch(timer);
                    break;
            }
        }

        private void SaveTimer(Timer timer)
        {
            if(!timer.SaveToPlayerProfile)
            {
                return;
            }

            var transaction = new Transaction();
            transaction.Inventory = PlayerInventoryType.Timers;

            transaction.Overwrites.Add(new TransactionElement(timer.Id, timer.StartTimeInMs));

            var result = ASingleton<TransactionManager>.Instance.AttemptTransaction(transaction);
        }

        private bool UpdateTime(bool forceServerSync = false)
        {
            lastLocalTick = (long)(Time.realtimeSinceStartup * 1000f);

            long delta = lastLocalTick - lastServerSyncTick;
            currentTimeInMS = lastServerTime + delta;
            if (forceServerSync || delta >= UPDATE_SERVER_TIMER_INTERVAL_MS)
            {
                UpdateTimeFallback();
                return true;
            }
            return false;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                wasPaused = true;
            }

            if (wasPaused)
            {
                if (UpdateTime())
                {
                    PlayerPrefs.SetString(PLAYERPREFS_LASTSERVERSYNC, lastServerSyncTick.ToString());
                }
            }
        }

        protected void Update()
        {
            if (initialized == false)
            {
                return;
            }

            if(Time.unscaledDeltaTime + cummulatedUpdateTime < 1f)
            {
                cummulatedUpdateTime += Time.unscaledDeltaTime;
                return;
            }

            UpdateTime();
            UpdateElapsedTime();
            foreach (var timer in timers)
            {
                if (timer.Value.ShouldUpdate)
                {
                    timer.Value.Update(currentTimeInMS);
                }
            }

            if (tbRemoved.Count > 0)
            {
                foreach (var id in tbRemoved)
                {
                    timers.Remove(id);
                }
                tbRemoved.Clear();
            }
        }

        private void UpdateElapsedTime()
        {
            float elapsedTime = Time.deltaTime * TimeScale;

            totalElapsedGameTime += elapsedTime;
        }

        private void OnDestroy()
        {
            initialized = false;
            //Be sure there aren't any threads trying to update this singleton after it has been destroyed
            if (serverSyncThread != null)
            {
                serverSyncThread.Abort();
            }
           
            StopAllCoroutines();
        }

        public Timer GetTimer(int uid)
        {
            InternalTimer timer;
            return timers.TryGetValue(uid, out timer) ? timer : null;
        }

        public Timer StartTimer(int uid, int timeInSec, TimerType type, bool saveToPlayerProfile, bool pushNotify = false)
        {
            UpdateTime();

            var timer = GetTimer(uid) ?? RegisterTimer(new InternalTimer(uid, type, saveToPlayerProfile));

            timer.PushNotify = pushNotify;
            timer.Start(timeInSec * 1000, currentTimeInMS, currentTimeInMS);

            return timer;
        }

        public Timer StartTimer(int timeInSec, TimerType type, bool autoRemove = true, bool pushNotify = false)
        {
            return StartTimer(Random.Range(int.MinValue, -1), timeInSec, type, autoRemove, pushNotify);
        }

        public Timer StartTimer<T>(T timerItem) where T : ITimedItem
        {
            return StartTimer(timerItem.Id, timerItem.TimerDurationInSec, timerItem.TimerType, timerItem.TimerSaveToProfile, timerItem.TimerPushNotify);
        }

        public void RemoveTimer(int id)
        {
            var timer = GetTimer(id);
            if (timer == null)
            {
                return;
            }
            timer.Dispose();

            SaveTimer(timer);
            tbRemoved.Add(id);
        }

        public bool ReduceTimer(int uid, int secondsToDecrease)
        {
            Timer timer = GetTimer(uid);
            if(timer == null)
            {
                return false;
            }

            ReduceTimer(timer, secondsToDecrease);
            return true;
        }

        public void ReduceTimer(Timer timer, int secondsToDecrease)
        {
            timer.Start(timer.DurationInMs, timer.StartTimeInMs - (secondsToDecrease * 1000), CurrentTimeInMs);
            SaveTimer(timer);
        }

        public void SkipTimer(int uid)
        {
            Timer timer = GetTimer(uid);

            if (timer == null)
            {
                return;
            }

            timer.Skip();
        }

        public void StopTimer(int uid)
        {
            Timer timer = GetTimer(uid);

            if (timer == null)
            {
                return;
            }

            timer.Stop();
        }

        private void UpdateTimeViaNTP()
        {
            byte[] ntpData = new byte[48];
            ntpData[0] = 0x1B; //Standard NTP REQUEST - LeapIndicator = 0 (no warning), Version = 3 (IPv4 only), Mode = 3 (Client Mode)

            try
            {
                IPAddress[] addresses = Dns.GetHostEntry(NTP_TIME_SERVER).AddressList;
                IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.ReceiveTimeout = 5000;//miliseconds
                socket.SendTimeout = 5000;//miliseconds
                socket.Connect(ipEndPoint);
                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();

                ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
                ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];

                currentTimeInMS = (long)((intPart * 1000L) + (fractPart * 1000L) / 0x100000000L);

                fallback = false;
                lastServerSyncTick = lastLocalTick;
                lastServerTime = currentTimeInMS;
            }
            catch (System.Exception ex)
            {
                HogLog.LogError("EXCEPTION Could not get NTP time due: " + ex, LogChannel.Timer);
                fallback = true;
            }

        }

        private void UpdateTimeBatmanCallback(long timeinMs)
        {
            if (timeinMs > 0)
            {
                currentTimeInMS = timeinMs;
                fallback = false;
                lastServerSyncTick = lastLocalTick;
                lastServerTime = currentTimeInMS;
            }
            else
            {
                HogLog.LogError("Wrong time from batman", LogChannel.Timer);
                fallback = true;
            }



            waitingBatman = false;
        }

        private void UpdateTimeFallback()
        {
            currentTimeInMS = (long)UnbiasedTime.Instance.Now().ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; 
            lastServerSyncTick = lastLocalTick;
            lastServerTime = currentTimeInMS;
        }

        /// <summary>
        /// Pause game scale time
        /// </summary>
        public void Pause()
        {
            //Note: This call can be done several times consecutively
            if (hogTimeScale != 0)
            {
                lastTimeScale = hogTimeScale;
            }
            hogTimeScale = 0f;
        }

        /// <summary>
        /// Resume game scale time
        /// </summary>
        public void Resume()
        {
            if (lastTimeScale < 0)
            {
                return;
            }
            hogTimeScale = lastTimeScale;
            lastTimeScale = -1f;
        }

    }
}
