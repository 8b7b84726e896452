using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    /// <summary>
    /// The hidden object is null when the score did not come from a found object.
    /// </summary>
    public class ScoreUpdatedSignal : ASignal<HiddenObject, long, ScoreBreakdownVO> //(hiddenobject(can be null), score, scoreBreakdownVO)
    { }
}
