/*
 * Parameterless signal that ScoreManager dispatches each time it sets the combo to zero.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class ComboLostSignal : ASignal
    { }
}
