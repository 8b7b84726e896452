/*
 * Offers a static SetDirty call for an Fsm whose body does nothing.
 */
namespace HutongGames.PlayMaker
{
    public class UpdateHelper
    {
        public static void SetDirty(Fsm fsm)
        {
        }
    }
}
