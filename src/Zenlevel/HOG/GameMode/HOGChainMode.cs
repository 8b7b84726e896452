/*
 * Chain variant of competitive hidden-object play. Each countdown lasts ChainTime, and tapping any
 * current object restarts it. When a countdown reaches zero, every current object is marked found
 * as a miss. Play then either succeeds, if all objects are found, or a fresh countdown starts.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public class HOGChainMode : HOGCompetitiveMode
	{
		public override void StartGameMode()
		{			
			timer = new HOGTimer( hogModeConfig.ChainTime );
			timer.HOGTimerType = HOGTimerType.GameTime;
			timer.Start();
		}

		public override void EndGameMode()
		{
		}

		public override void Update()
		{
			if (!GameSessionController.Instance.Running)
			{
				return;
			}

			if( timer != null && timer.Running && timer.CurrentTime() <= 0 )
			{
				timer.Stop();

				// The list is copied because ObjectFound changes the data during the loop. Found
				// state and set updates apply at once, while the wrong-tap signals and Found calls
				// are queued 0.2 apart in the tween sequence.
				var objectsToPick = new List<HiddenObject>( currentGameModeData.CurrentObjects );
				var seq = DOTween.Sequence();
				for (var i = 0; i < objectsToPick.Count; i++)
				{
					var obj = objectsToPick[i];
					seq.AppendCallback(() => {
						Signals.Get<WrongObjectTappedSignal>().Dispatch( obj );
						obj.Found( true );
					});
					seq.AppendInterval(0.2f);
					var updatedObjects = currentGameModeData.ObjectFound( obj );
					Signals.Get<ObjectSetUpdatedSignal>().Dispatch( obj, updatedObjects );
				}
				timer.Stop();

				if( currentGameModeData.FoundAllObjects )
				{
					CalculateBonus();
					Succeeded();
				}
				else
				{
					timer = new HOGTimer( hogModeConfig.ChainTime );
					timer.HOGTimerType = HOGTimerType.GameTime;
					timer.Start();
				}
			}
		}
		public override GameModeUIConfig GameModeUiConfig()
		{
			return hogModeConfig.ChainModeScreens;
		}

		protected override void OnObjectTapped( HiddenObject foundObject, bool pickObj = true )
		{
			// Only a tap on a current object restarts the countdown; every tap still goes to the
			// base handler.
			if( currentGameModeData.CurrentObjects.Contains( foundObject ) )
			{
				timer.Stop();
				timer = new HOGTimer( hogModeConfig.ChainTime );
				timer.HOGTimerType = HOGTimerType.GameTime;
				timer.Start();
			}
			
			base.OnObjectTapped( foundObject, pickObj );
		}

		protected override void CalculateBonus()
		{
		}
	}
}
