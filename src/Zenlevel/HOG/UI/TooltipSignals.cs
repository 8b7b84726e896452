 /*
  * Signal types for tooltip traffic; the bool in DismissAllTooltipsSignal chooses animated
  * dismissal over immediate removal.
  */
 using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.UI
{
    public class DisplayTooltipSignal : ASignal<TooltipVO>
    {
    }

    public class TooltipDisplayedSignal : ASignal<TooltipComponent>
    {
    }

    public class DismissTooltipSignal : ASignal<TooltipComponent>
    {
    }

    public class DismissAllTooltipsSignal : ASignal<bool>
    {
    }
}
