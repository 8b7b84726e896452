/*
 * Counts down from an inspector-set minutes and seconds value, showing the remaining time as MM:SS
 * on four digit components. When time runs out it dispatches InspectablesTimerEnded once. Enabling
 * the component, directly or through Enable, resets the time and re-arms that one-time dispatch.
 */
using System;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG
{
    public class DigitalClock : MonoBehaviour
    {
        public DigitalClock()
        {
            
        }

        [SerializeField]
        private DigitalClockDigit minutesTens;

        [SerializeField]
        private DigitalClockDigit minutesUnits;

        [SerializeField]
        private DigitalClockDigit secondsTens;

        [SerializeField]
        private DigitalClockDigit secondsUnits;

        [SerializeField] 
        private int startMinutes;

        [SerializeField] 
        private int startSeconds;

        private TimeSpan timeLeft;

	    void Start ()
	    {
	    }

        void OnEnable()
        {
            SetTime(startMinutes, startSeconds);
            timeUpSignalDispatched = false;
        }

        public void Enable()
        {
            // Setting enabled to true triggers OnEnable, which restarts the countdown from the
            // start values.
            this.enabled = true;
        }

	    void SetTime(int minutes, int seconds)
	    {
	        // TimeSpan normalises overflowing fields, so SetTime(1, 90) gives 2 minutes 30
	        // seconds.
	        timeLeft = new TimeSpan(0, minutes,seconds);
	    }

        private bool timeUpSignalDispatched = false;

	    // Update is called once per frame
	    void Update ()
	    {
	        // Once the time is zero or below, the digits stop being updated. The flag keeps the
	        // signal to a single dispatch until OnEnable resets it.
	        if (timeLeft.TotalSeconds <= 0)
	        {
	            if (timeUpSignalDispatched == false)
	            {
		            print(name);
	                Signals.Get<InspectablesTimerEnded>().Dispatch();
	                timeUpSignalDispatched = true;
	            }
	            return;
	        }

	        // Time.deltaTime is scaled game time, so the countdown slows down or stops with
	        // Time.timeScale.
	        timeLeft = timeLeft.Subtract(TimeSpan.FromSeconds(Time.deltaTime));

	        // Minutes is only the 0–59 component of the TimeSpan, so a start of 75 minutes
	        // displays as 15.
	        minutesTens.SetDigit(timeLeft.Minutes/10);
	        minutesUnits.SetDigit(timeLeft.Minutes%10);

	        secondsTens.SetDigit(timeLeft.Seconds/10);
	        secondsUnits.SetDigit(timeLeft.Seconds%10);
	    }
    }
}
