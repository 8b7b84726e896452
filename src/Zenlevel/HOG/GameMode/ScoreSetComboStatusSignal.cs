/*
 * Signal whose dispatch carries a single bool; it declares no members itself.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class ScoreSetComboStatusSignal : ASignal<bool>
    { }
}
