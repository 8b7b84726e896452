using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Timer;

namespace Zenlevel.HOG
{
	/// <summary>
	/// Dispatched from HOGTimer.Stop with the timer that was stopped.
	/// </summary>
	public class HOGTimerStoppedSignal : ASignal<HOGTimer>{}
	
	public class HOGTimerStartedSignal : ASignal<HOGTimer>
	{
	}
	
    /// <summary>
    /// Game-time timer. A countdown timer returns the remaining time, and the time can go negative
    /// once totalTime has passed. Otherwise it returns elapsed time. After Stop, CurrentTime stays
    /// frozen at the time Stop was called.
    /// </summary>
    public class HOGTimer
    {
        private float startTime;
        private float totalTime;
		private bool countdownTimer;
		private bool running;
		private float time;

        /// <summary>
        /// A countdown by default. The parameterless constructor creates a count-up timer with a
        /// total of 0.
        /// </summary>
        public HOGTimer(float totalTime, bool isCountdown = true)
        {
            this.totalTime = totalTime;
			countdownTimer = isCountdown;
        }

        public HOGTimer()
        {
        }
		
		#region properties
        public float TotalTime
        {
            get { return totalTime; }
            set { totalTime = value; }
        }

		public bool CountdownTimer
		{
			get { return countdownTimer; }
		}


		public HOGTimerType HOGTimerType { get; set; }

		public bool Running
		{
			get { return running; }
		}
		#endregion properties

		#region methods
		public void Start()
		{
			startTime = TimerManager.ElapsedGameTime;
			running = true;
			Signals.Get<HOGTimerStartedSignal>().Dispatch(this);
		}

		/// <summary>
		/// Only samples the clock while running. Before the first Start, or before any sample, both
		/// times are 0, so a countdown returns totalTime.
		/// </summary>
		public float CurrentTime()
		{
			if(running)
			{
				time = TimerManager.ElapsedGameTime;
			}
			float t = time - startTime;
			if(countdownTimer)
			{
				return totalTime - t;
			}else
			{
				return t;
			}
		}

		public void Stop()
		{
			if(running)
			{
				time = TimerManager.ElapsedGameTime;
			}
			running = false;
			Signals.Get<HOGTimerStoppedSignal>().Dispatch(this);
		}
		#endregion methods
    }
}
