/*
 * Signal carrying a ComboEventVO, dispatched by ScoreManager on each combo increase, decrease or
 * refresh.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class UpdateCombo : ASignal<ComboEventVO>
    { }
}
