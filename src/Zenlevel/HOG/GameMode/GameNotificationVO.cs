/*
 * Carries one notification request; each constructor sets NotificationType, which the controller
 * uses to choose the banner or the countdown animation. Durations default to a 0.5 s transition
 * and a 2 s hold, while the countdown form leaves both at zero and its LocaId null.
 */
using System;
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
	public class GameNotificationVO
	{
		public string LocaId;

		public GameNotificationType NotificationType = GameNotificationType.StandardNotification;

		public float TransitionDuration;

		public float YieldDuration;

		public HOGGameModeType GameModeType;

		/// <summary>
		/// Countdown length in whole seconds, set only by the countdown form.
		/// </summary>
		public int Seconds;

		/// <summary>
		/// Read for time-limit game-mode banners to look up location mastery.
		/// </summary>
		public int LocationId;

		public Action Callback;

		public GameNotificationVO(string locaId, Action callback = null, float transitionDuration = 0.5f, float yieldDuration = 2f)
		{
			LocaId = locaId;
			TransitionDuration = transitionDuration;
			YieldDuration = yieldDuration;
			GameModeType = HOGGameModeType.None;
			Callback = callback;
			NotificationType = GameNotificationType.StandardNotification;
		}

		/// <summary>
		/// LocaId stays null here, because the controller takes its text from the game mode.
		/// </summary>
		public GameNotificationVO(HOGGameModeType gameModeType, int locationId, Action callback = null, float transitionDuration = 0.5f, float yieldDuration = 2f)
		{
			GameModeType = gameModeType;
			LocationId = locationId;
			TransitionDuration = transitionDuration;
			YieldDuration = yieldDuration;
			Callback = callback;
			NotificationType = GameNotificationType.GameModeNotification;
		}

		public GameNotificationVO(int seconds, Action callback = null)
		{
			GameModeType = HOGGameModeType.None;
			Seconds = seconds;
			Callback = callback;
			NotificationType = GameNotificationType.CountdownTimer;
		}

		/// <summary>
		/// Plain banner for a game event, timed like the text banner; the text is the loca id
		/// screen.notification.&lt;type&gt;, lowercased.
		/// </summary>
		public GameNotificationVO(GameNotificationType notificationType, Action callback = null)
		{
			LocaId = string.Format("screen.notification.{0}", notificationType).ToLower();
			TransitionDuration = 0.5f;
			YieldDuration = 2f;
			Callback = callback;
			NotificationType = notificationType;
		}
	}
}
