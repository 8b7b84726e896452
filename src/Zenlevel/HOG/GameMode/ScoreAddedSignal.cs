/*
 * Signal carrying a score and a ScoreType, which ScoreManager adds to its breakdown outside story
 * mode.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public class ScoreAddedSignal : ASignal<long, ScoreType> //(score, scoreType)
    { }
}
