/*
 * One dialogue speed setting, keyed by DialogueSpeedType: a start speed, an end speed and an
 * easing function. The defaults are 0.01, -1 and Linear.
 */
using System;
using Zenlevel.HOG.UI;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem
{

	[Serializable]
	public class DialogueConfigEntry
	{
		[SerializeField]
		private DialogueSpeedType type;

		[SerializeField]
		private float startSpeed = 0.01f;

		[SerializeField]
		private float endSpeed = -1;

		[SerializeField]
		private PennerEasingFunctions.Function easing = PennerEasingFunctions.Function.Linear;

		public float StartSpeed
		{
			get { return startSpeed; }
		}

		public float EndSpeed
		{
			get { return endSpeed; }
		}

		public PennerEasingFunctions.Function Easing
		{
			get { return easing; }
		}

		/// <summary>
		/// NarrativeConfiguration uses this as a dictionary key, so each Type may appear only once
		/// in its list.
		/// </summary>
		public DialogueSpeedType Type
		{
			get { return type; }
		}
	}
}
