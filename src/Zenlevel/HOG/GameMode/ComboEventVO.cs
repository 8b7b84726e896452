/*
 * Payload of UpdateCombo, describing the combo size, multipliers and step duration after each
 * change.
 */
namespace Zenlevel.HOG.GameMode
{
    public class ComboEventVO
    {
        public int ComboSize;
        public float Multiplier;
        public float BoostMultiplier;
        public float Duration;
        public ComboEventType ComboEventType;
    }
}
