/*
 * Draws a story-beat progress bar. SetStoryBeatProgress destroys the old markers and creates one
 * copy of the marker template per beat under the horizontal group. It then spreads the markers'
 * anchors evenly from 0 to 1 and sets the slider so that beat index currentStoryBeat lines up with
 * its marker.
 */
using Zenlevel.HOG.Config;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
    public class ChapterBeatBarComponent : MonoBehaviour
    {
        [SerializeField]
        private Slider progressSlider;
        [SerializeField]
        private RectTransform storyBeatPoint;
        [SerializeField]
        private RectTransform beatHorizontalGroup;
        [SerializeField]
        private RectTransform barWidthSource;

        /// <summary>
        /// Created lazily by Clear, which is the first step of SetStoryBeatProgress.
        /// </summary>
        private System.Collections.Generic.List<RectTransform> currentStoryBeats;

        public void SetStoryBeatProgress (int totalStoryBeats, int currentStoryBeat)
        {
            Clear ();
            for (int i = 0; i < totalStoryBeats; i++)
            {
                AddStoryBeat ();
            }
            AdjustPositions();
            if (currentStoryBeats.Count < 1)
            {
                return;
            }

            // currentStoryBeat is a zero-based index. With 5 beats, index 2 gives 2 / 4 = 0.5,
            // which is the middle marker.
            progressSlider.value = (float)currentStoryBeat / (currentStoryBeats.Count - 1);
        }

        private void AdjustPositions ()
        {
            if (currentStoryBeats.Count < 1)
            {
                return;
            }
            for (int i = 0; i < currentStoryBeats.Count; i++)
            {
                RectTransform storyBeat = currentStoryBeats[i];
                // Min and max anchors are the same point, so each marker is pinned at a fraction
                // of the width. With 5 beats the x anchors are 0, 0.25, 0.5, 0.75 and 1.
                storyBeat.anchorMin = new Vector2 ((float) i / (currentStoryBeats.Count - 1), 0.5f);
                storyBeat.anchorMax = new Vector2 ((float) i / (currentStoryBeats.Count - 1), 0.5f);
            }
        }

        private void Clear ()
        {
            if (currentStoryBeats == null)
            {
                currentStoryBeats = new System.Collections.Generic.List<RectTransform>();
            }
            else
            {
                for (int i = 0; i < currentStoryBeats.Count; i++)
                {
                    // Unity defers Destroy until the end of the frame, so the list is cleared
                    // right away instead of waiting for the objects to go.
                    Destroy (currentStoryBeats[i].gameObject);
                }
                
                currentStoryBeats.Clear ();
            }
        }

        private void AddStoryBeat ()
        {
            // instatiate from prefab
            RectTransform storyBeat = Instantiate<RectTransform> (storyBeatPoint);
            currentStoryBeats.Add (storyBeat);
            storyBeat.SetParent (beatHorizontalGroup.transform, false);
            // Copies are parented without keeping world position and then activated, so they show
            // even when the template object is inactive.
            storyBeat.gameObject.SetActive (true);
        }
    }
}
