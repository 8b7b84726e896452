/*
 * Serialized tuning asset shared by the hidden-object game modes, holding per-mode UI screen sets
 * plus timing, scoring and hint thresholds. Each setting is exposed through a read-only property.
 * Inspector values replace the defaults written here. Of the modes shown, HOGChainMode reads
 * ChainTime for every countdown and ChainModeScreens for its UI.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    [CreateAssetMenu(fileName = "HOGModeConfig", menuName = "Configuration/Gameplay/HOGModeConfig")]
    public class HOGModeConfig : ScriptableObject
    {
		[Header("Competitive Mode")]
		[SerializeField] AnimationCurve timeScoreCurve;
		[SerializeField] GameModeUIConfig competitiveModeScreens;
		[SerializeField] GameModeUIConfig timerModeScreens;

		[SerializeField] GameModeUIConfig chainModeScreens;

		[Header("Word Family Mode")]
		[SerializeField] GameModeUIConfig wordFamilyModeScreens;

		[Header("Hangman Mode")]
		[SerializeField] GameModeUIConfig hangmanModeScreens;

        [Header("Memory Mode")]
        [SerializeField] GameModeUIConfig memoryModeUIConfig;

		[Header("Reverse Letters")]
		[SerializeField] GameModeUIConfig reverseLettersUIConfig;

		[Header("Scramble Letters")]
		[SerializeField] GameModeUIConfig scrambleLettersUIConfig;

		[Header("Global")]
		[SerializeField]
        float thumbSize = 0.1f;

		[SerializeField] private float maxScoreBonus = 1000;
		[SerializeField] float maxTime = 300;

		[Header("Timer Mode")]
		[SerializeField] float[] timeLimits = new float[]{30, 40, 50 ,60, 70};
		[SerializeField] int secondsLeftWarning = 10;

		[Header("Chain Mode")]
		[SerializeField] float chainTime = 10;
		[SerializeField] int chainModeRequestedObjects = 1;

		/// <summary>
		/// These arrays, like letterInterval, freeLetters and memorySteps, default to five entries
		/// each. This class does not check their lengths, so inspector edits can make them differ.
		/// </summary>
		[SerializeField] int[] requestedFamilies = new []{ 1, 2, 3, 4, 5 };
		[SerializeField] int[] requestedFamiliesObjects = new []{ 2, 3, 4, 5, 6 };

		[SerializeField] float [] letterInterval = new []{ 1.0f, 2.0f, 3.0f, 4.0f, 5.0f };
		[SerializeField] int [] freeLetters = new []{ 5, 4, 3, 2 , 0 };
		[SerializeField] int simultaneousWords = 4;

		[SerializeField] private int letterBonus = 10;

        [SerializeField] private float memoryUIFadeDelayPerObject = 1;
        [SerializeField] private float memoryUICooldown = 5;
        [SerializeField] private int[] memorySteps = { 2, 3, 4, 5, 6 };

		[Header("Inspectables Mode")]
		[SerializeField] int numMissedClicksBeforeHint = 10;
		[SerializeField] float secondsBeforeHint = 20f;

		[Header("Hidden Objects Hints")]
		[SerializeField] float secondsBeforeHintHOMode = 20f;

        /// <summary>
        /// Properties have getters only, so scalar settings change only through serialized data,
        /// not from code at runtime.
        /// </summary>
        public int NumMissedClicksBeforeHint { get { return numMissedClicksBeforeHint; } }
        public float SecondsBeforeHint { get { return secondsBeforeHint; } }
        public float SecondsBeforeHintHOMode { get { return secondsBeforeHintHOMode; } }

        public float ThumbSize
        {
            get { return thumbSize; }
        }
		public AnimationCurve TimeScoreCurve
		{
			get
			{
				return timeScoreCurve;
			}
		}
		public float MaxTime
		{
			get
			{
				return maxTime;
			}
		}
        public float MaxScoreBonus
        {
            get { return maxScoreBonus; }
        }
		public GameModeUIConfig CompetitiveModeScreens
		{
			get
			{
				return competitiveModeScreens;
			}
		}
		public GameModeUIConfig TimerModeScreens
		{
			get
			{
				return timerModeScreens;
			}
		}

		public float[] TimeLimits 
		{ 
			get
			{
				return timeLimits;
			}
		}
		public int SecondsLeftWarning
		{
			get
			{
				return secondsLeftWarning;
			}
		}

		public float ChainTime
		{
			get
			{
				return chainTime;
			}
		}
		public GameModeUIConfig ChainModeScreens
		{
			get
			{
				return chainModeScreens;
			}
		}

		public GameModeUIConfig WordFamilyModeScreens
		{
			get
			{
				return wordFamilyModeScreens;
			}
		}

		public int[] RequestedFamilies
		{
			get
			{
				return requestedFamilies;
			}
		}

		public int[] RequestedFamiliesObjects 
		{
			get
			{
				return requestedFamiliesObjects;
			}
		}

		public int SimultaneousWords
		{
			get
			{
				return simultaneousWords;
			}
		}

		public float [] LetterInterval
		{
			get
			{
				return letterInterval;
			}
		}
		public int [] FreeLetters
		{
			get
			{
				return freeLetters;
			}
		}
		public GameModeUIConfig HangmanModeScreens {
			get {
				return hangmanModeScreens;
			}
		}

        public float MemoryUiFadeDelayPerObject { get { return memoryUIFadeDelayPerObject; } }

        public GameModeUIConfig MemoryModeUIConfig
        {
            get { return memoryModeUIConfig; }
        }

        public int[] MemorySteps
        {
            get { return memorySteps; }
        }

        public int ChainModeRequestedObjects
        {
            get { return chainModeRequestedObjects; }
        }
    
        public float MemoryUiCooldown
        {
            get { return memoryUICooldown; }
        }

		public int LetterBonus {
			get {
				return letterBonus;
			}
		}

		public GameModeUIConfig ReverseLettersUIConfig {
			get {
				return reverseLettersUIConfig;
			}
		}

		public GameModeUIConfig ScrambleLettersUiConfig {
			get {
				return scrambleLettersUIConfig;
			}
		}
	}
}
