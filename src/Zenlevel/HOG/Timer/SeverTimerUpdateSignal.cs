/*
 * Signal carrying server time in milliseconds; TimerManager rejects values at or below zero.
 */
using UnityEngine;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Timer
{
    public class SeverTimerUpdateSignal : ASignal<long> { }
}
