/*
 * Runs a competitive round in which the letters of the sought names are revealed at random. When
 * the mode starts, a pool of distinct characters not yet shown is filled from the names of the
 * current objects. Letters are drawn from the pool when the player starts, on each timed tick in
 * Update and on each change to the next object, and each draw is dispatched as one
 * AddNewHangmanLetterSignal. When an object is found and another follows, the characters of its
 * name still in the pool are counted into a delayed bonus, and the next name's letters join the
 * pool.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Loading;
using UnityEngine;
using DG.Tweening;
using Zenlevel.Loca;

namespace Zenlevel.HOG.GameMode
{
    /// <summary>
    /// Letters of the object names are revealed over time. Letters still hidden when an object is
    /// found add a bonus.
    /// </summary>
    public class HOGHangmanMode : HOGCompetitiveMode
    {
        private float letterTimer;
        /// <summary>
        /// Holds distinct characters, spaces excluded, that have not been revealed yet. A drawn
        /// letter leaves the pool but comes back if a later name contains it.
        /// </summary>
        private List<char> lettersPool;
        private int masteryLevel;
        private int freeLetters;

        public HOGHangmanMode(int masteryLevel)
        {
            this.masteryLevel = masteryLevel;
        }

        public override void AddListeners()
        {
            base.AddListeners();

            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<ObjectSetUpdatedSignal>().AddListener(ObObjectSetUpdated);
            Signals.Get<PlayerStartedGameSignal>().AddListener(OnPlayerStartedGame);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();

            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<ObjectSetUpdatedSignal>().RemoveListener(ObObjectSetUpdated);
            Signals.Get<PlayerStartedGameSignal>().RemoveListener(OnPlayerStartedGame);
        }

        private void OnGameModeStarted(GameModeType arg1, IGameModeStartupData arg2)
        {
            letterTimer = Time.time;
            lettersPool = new List<char>();
            // The mastery level is clamped into the array's range, so a level of 7 with three
            // entries uses the last entry.
            freeLetters = hogModeConfig.FreeLetters[Mathf.Clamp(masteryLevel, 0, hogModeConfig.FreeLetters.Length - 1)];

            var objects = new List<HiddenObject>(currentGameModeData.CurrentObjects);

            for (int i = 0; i < objects.Count; i++)
            {
                PopulateLetters(objects[i]);
            }
        }

        private void OnPlayerStartedGame()
        {
            // Reveals freeLetters once per current object, each call sending its own signal.
            for (int i = 0; i < currentGameModeData.CurrentObjects.Count; i++)
            {
                PickLetter(freeLetters);
            }
        }

        private void ObObjectSetUpdated(HiddenObject foundObject, HiddenObject nextObject)
        {
            // Only runs when another object follows, so finding the last object adds no letter
            // bonus and draws no letters.
            if (nextObject != null)
            {
                var letters = Localization.GetLocaText(foundObject.LocaId).ToCharArray();

                int bonus = 0;

                // Every still-hidden character counts, repeats included. For example, "apple" with
                // 'p' still hidden scores 2 × LetterBonus.
                for (int i = 0; i < letters.Length; i++)
                {
                    // The match compares single chars, so it is case-sensitive.
                    if (lettersPool.Contains(letters[i]))
                        bonus++;
                }

                // The score is sent 0.2 seconds later through a DOTween sequence. The closure
                // captures bonus, so the count made now is the value sent.
                var sequence = DOTween.Sequence();
                sequence.AppendInterval(0.2f);
                sequence.AppendCallback(() =>
                {
                    Signals.Get<ScoreAddedSignal>().Dispatch(bonus * hogModeConfig.LetterBonus, ScoreType.Bonus);
                });

                PopulateLetters(nextObject);
                PickLetter(freeLetters);
            }
        }

        private void PopulateLetters(HiddenObject hiddenObject)
        {
            var letters = Localization.GetLocaText(hiddenObject.LocaId).ToCharArray();

            for (int i = 0; i < letters.Length; i++)
            {
                if (!lettersPool.Contains(letters[i]) && letters[i] != ' ')
                    lettersPool.Add(letters[i]);
            }
        }

        public override GameModeUIConfig GameModeUiConfig()
        {
            return hogModeConfig.HangmanModeScreens;
        }

        public override void Update()
        {
            base.Update();

            var interval = hogModeConfig.LetterInterval[Mathf.Clamp(masteryLevel, 0, hogModeConfig.LetterInterval.Length - 1)];

            // Fires on the first frame after the interval has passed. With interval 5 and
            // letterTimer 10, the next letter comes on the first frame after 15, and the timer
            // restarts from that frame's time.
            if (letterTimer + interval < Time.time)
            {
                letterTimer = Time.time;
                PickLetter();
            }
        }

        private void PickLetter(int ammount = 1)
        {
            // An empty pool sends nothing. Otherwise up to ammount letters are drawn, and the loop
            // stops early when the pool runs out, so asking for 3 with 2 left sends 2.
            if (lettersPool.Count > 0)
            {
                var letters = new List<char>();

                for (int i = 0; i < ammount; i++)
                {
                    var letter = lettersPool.PickRandom();
                    lettersPool.Remove(letter);
                    letters.Add(letter);

                    if (lettersPool.Count <= 0)
                        break;
                }
                Signals.Get<AddNewHangmanLetterSignal>().Dispatch(letters.ToArray());
            }
        }
    }

    public class AddNewHangmanLetterSignal : ASignal<char[]> { }
}
