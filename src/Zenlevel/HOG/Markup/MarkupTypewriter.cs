/*
 * Plays marked-up text through the TypewriterEffectComponent on the same GameObject. Setup runs
 * the source through MarkupTextProcessor, hands the resulting text and visible length to the
 * typewriter, and links the speed tags into one schedule. While letters appear, OnShowTag raises
 * OnChar and then OnTagHit for every tag placed at that letter. HandleBuiltIn, subscribed in
 * Awake, applies "speed" and "wait" tags back to the typewriter. Setup needs Awake to have run
 * first, since Reset uses the typewriter reference that Awake fetches.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.UI;
using UnityEngine;

namespace Zenlevel.HOG.Markup {
	[RequireComponent(typeof(TypewriterEffectComponent))]
	[AddComponentMenu("UI/HOG/Effect/MarkupTypewriter", 14)]
	public class MarkupTypewriter:MonoBehaviour {
		public delegate void TagHit(MarkupTag tag, bool skipped);

		public event TagHit OnTagHit;
		public event Action OnFinished;
		public event Action<int> OnChar;

		private int lastTagId;
		private int visLen;
		private string finalText;
		private List<MarkupTag> tags;
		private TypewriterEffectComponent typewritter;
		private SpeedTag startSpeedTag;

		public int VisibleLength {
			get { return visLen; }
		}

		public TypewriterEffectComponent Typewritter {
			get { return typewritter; }
		}


		public MarkupTypewriter Setup(string source, float startSpeed=-1, float endSpeed=-1, PennerEasingFunctions.Function easing=PennerEasingFunctions.Function.Linear) {
			Reset();

			MarkupTextProcessor.ProcessText(source, out finalText, out visLen, out tags);


			//hand to the typewritter
			typewritter.SetText(finalText, visLen);


			SetupSpeedTags(startSpeed, endSpeed, easing);

			return this;
		}

		private void Reset() {
			tags = null;
			finalText = null;
			visLen = 0;
			lastTagId = 0;

			typewritter.Reset();
		}

		/// <summary>
		/// Walks the tags from last to first, so each speed tag's easing ends where the next speed
		/// tag begins, and the last one ends at visLen. Example: with visLen 50 and speed tags at
		/// 10 and 30, the tag at 30 ends at 50, the tag at 10 ends at 30, and lastVis finishes at
		/// 10. If lastVis is then above zero, a new SpeedTag covering 0 to lastVis with the start
		/// and end speeds leads the schedule. Otherwise the first speed tag already sits at 0 and
		/// is used as it is. With no speed tags and visLen 0, startSpeedTag is null.
		/// </summary>
		private void SetupSpeedTags(float startSpeed, float endSpeed, PennerEasingFunctions.Function easing) {
			//power through the tags from top to bottom
			var lastVis = visLen;
			SpeedTag visAtEnd = null;
			for (var i = tags.Count-1; i >= 0; i--) {
				//set end to previous tag
				var t = tags[i];

				//only consider speed tags
				if (!(t is SpeedTag)) continue;

				visAtEnd = t as SpeedTag;

				visAtEnd.Easing.EndFrame = lastVis;

				lastVis = t.At;
			}


			//play in schedule
			startSpeedTag = lastVis > 0 ? new SpeedTag(0, startSpeed, easing, lastVis, endSpeed) : visAtEnd;
		}

		public void Play() {
			// Rewinding the scan start lets a replay fire the tags again from the first one.
			lastTagId = 0;
			typewritter.Play(startSpeedTag);
		}

		public void Finish() {
			typewritter.Finish();
		}

		#region Unity
		protected void Awake() {
			lastTagId = 0;
			typewritter = GetComponent<TypewriterEffectComponent>();

			typewritter.OnLetter += OnShowTag;
			typewritter.OnFinished += Finished;

			OnTagHit += HandleBuiltIn;
		}

		protected void OnDestroy() {
			typewritter.OnFinished -= Finished;
			typewritter.OnLetter -= OnShowTag;

			OnTagHit -= HandleBuiltIn;
		}

		void Finished() {
			if (OnFinished != null)
				OnFinished();
		}

		void OnShowTag(int at) {
			if (OnChar != null) {
				OnChar(at);
			}

			// tags stays null until Setup has run, and without subscribers there is nothing to
			// report.
			if (tags == null || OnTagHit == null)
				return;

			//show tags from last tag until finished
			for (var i = lastTagId; i < tags.Count; i++) {
				var cur = tags[i];

				//skip all previous
				if (cur == null || cur.At != at)
					continue;

				// Max keeps later letters from rescanning tags before the latest match. The loop
				// still runs to the end of the list, so every tag at the same index fires.
				lastTagId = Mathf.Max(lastTagId, i);

				if (OnTagHit != null)
					OnTagHit(cur, false);
			}
		}
		#endregion

		/// <summary>
		/// Looks tags up by name and casts them with as.
		/// </summary>
		void HandleBuiltIn(MarkupTag markupTag, bool skipped) {
			switch (markupTag.Name) {
				case "speed":
					typewritter.SetSpeed(markupTag as SpeedTag);
					break;

				case "wait":
					typewritter.Wait = (markupTag as WaitTag).Value;
					break;
			}
		}

	}
}
