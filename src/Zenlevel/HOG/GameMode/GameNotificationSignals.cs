/*
 * Signal types that request notifications and screen flashes and report their end; a flash carries
 * color, duration and delay.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
	public class DisplayGameNotificationSignal : ASignal<GameNotificationVO>
	{
	}
	public class DisplayScreenFlashSignal : ASignal<Color, float, float>
	{
	}
	public class ScreenFlashEndedSignal : ASignal
	{
	}
	public class GameNotificationEndedSignal : ASignal<string>
	{
	}
}
