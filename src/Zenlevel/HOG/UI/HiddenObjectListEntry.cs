/*
 * Shows one hidden object's localized name in a list and can disguise it. SetInfo assigns the
 * object and forgets any revealed letters, optionally refreshing at once. UpdateUI writes the
 * plain name and shows the UV indicator only for a UV camera filter. It then applies at most one
 * disguise, checking reversal first, then scrambling, then hangman masking, where letters passed
 * to AddLetters are revealed and the rest show as dashes. A missing object yields an empty label
 * in every mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenlevel.HOG.GameMode;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class HiddenObjectListEntry : MonoBehaviour
    {
        [SerializeField]
        private Text nameLabel;
        [SerializeField]
        private Image cameraIcon;
        [SerializeField]
        private GameObject visibleIndicator;
        [SerializeField]
        private Image separator;
        [SerializeField]
        protected Image uvIndicator;   

        public bool ReverseLetters
        {
            get; set;
        }

        public bool ScrambleLetters
        {
            get; set;
        }

        public bool HangmanMode
        {
            get; set;
        }

        public HiddenObject HiddenObject
        {
            get;
            private set;
        }

        public HiddenObject OldHiddenObject
        {
            get;
            private set;
        }

        public Text NameLabel
        {
            get { return nameLabel; }
        }

        /// <summary>
        /// Letters revealed for hangman masking. SetInfo clears them, and they are compared
        /// case-sensitively by the default char comparer.
        /// </summary>
        private HashSet<char> knownLetters = new HashSet<char>();

        public void DisplaySeparator(bool show)
        {
            separator.gameObject.SetActive(show);
        }

        public void UpdateUI()
        {
            // Records the object being displayed, so after SetInfo with instant false the two
            // properties differ until UpdateUI runs.
            OldHiddenObject = HiddenObject;
            nameLabel.text = (HiddenObject != null) ? HiddenObject.LocaId.GetLocaText() : String.Empty;

            CameraFilter camFilter = (HiddenObject != null) ? HiddenObject.GetComponent<CameraFilter>() : null;
            if (camFilter != null)
            {
                switch (camFilter.VisibleFilter)
                {
                    case FilterType.Lens:
                        uvIndicator.gameObject.SetActive(false);
                        break;
                    case FilterType.UV:
                        uvIndicator.gameObject.SetActive(true);
                        break;
                    default:
                        uvIndicator.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                uvIndicator.gameObject.SetActive(false);
            }

            // Only the first enabled flag applies; with none set, the plain name written above
            // stays.
            if (ReverseLetters)
                DoReverseLetters();
            else if (ScrambleLetters)
                DoScrambleLetters();
            else if (HangmanMode)
                EncodeText();
        }

        public void SetInfo(HiddenObject hiddenObj, bool instant = true)
        {
            HiddenObject = hiddenObj;
            knownLetters.Clear();

            if (instant)
            {
                UpdateUI();
            }
        }

        public void EncodeText()
        {
            char[] or = (HiddenObject != null) ? HiddenObject.LocaId.GetLocaText().ToCharArray() : String.Empty.ToCharArray();
            StringBuilder sb = new StringBuilder();
            
            for (int i = 0; i < or.Length; i++)
            {
                // Spaces are always kept so word breaks stay visible; for example, "Red Key" with
                // e and K known becomes "-e- Ke-".
                if (knownLetters.Contains(or[i]) || or[i] == ' ')
                    sb.Append(or[i]);
                else
                    sb.Append("-");
            }

            nameLabel.text = sb.ToString();
        }

        private void DoReverseLetters()
        {
            char[] or = (HiddenObject != null) ? HiddenObject.LocaId.GetLocaText().ToCharArray() : String.Empty.ToCharArray();
            List<char> chars = new List<char>(or);
            // Reverses the whole name including spaces, so "Red Key" becomes "yeK deR".
            chars.Reverse();            
            nameLabel.text = new string(chars.ToArray());
        }

        private void DoScrambleLetters()
        {
            // Splitting on single spaces keeps an empty entry for each extra space, and the rejoin
            // puts one space between entries, so the original spacing is preserved.
            string[] words = ((HiddenObject != null) ? HiddenObject.LocaId.GetLocaText() : String.Empty).Split(' ');

            StringBuilder sb = new StringBuilder();
            for (int j = 0; j < words.Length; j++)
            {
                List<char> chars = new List<char>(words[j].ToCharArray());
                // Words of one or two letters are copied unchanged. Longer ones keep their first
                // and last letters and shuffle the middle, so "Lamp" stays L...p with a and m in
                // either order.
                if (words[j].Length > 2)
                {
                    char first = chars[0];
                    char last = chars[chars.Count - 1];

                    chars.RemoveAt(0);
                    chars.RemoveAt(chars.Count - 1);
                    chars.Shuffle();

                    sb.Append(first);
                    sb.Append(chars.ToArray());
                    sb.Append(last);
                }
                else
                {
                    sb.Append(chars.ToArray());
                }
                if (j < words.Length - 1)
                    sb.Append(" ");
            }
            
            nameLabel.text = sb.ToString();
        }

        public void AddLetters(char[] letters)
        {
            for (int i = 0; i < letters.Length; i++)
            {
                knownLetters.Add(letters[i]);
            }
            // Re-encodes immediately whatever mode flags are set, so calling this switches the
            // label to the masked form.
            EncodeText();
        }

    }
}
