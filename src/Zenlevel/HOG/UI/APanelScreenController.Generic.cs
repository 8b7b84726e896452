/*
 * Panel controllers whose properties must supply a PanelPriority, exposed to the UI through
 * IPanelScreenController. Until properties are assigned, the priority reads as None.
 */
namespace Zenlevel.HOG.UI
{
    public class APanelScreenController<T> : AUIScreenController<T>, IPanelScreenController
        where T : IPanelProperties
    {
        // IPanelScreenController
        public PanelPriority Priority 
        {
        	get 
            {
                return (properties != null) ? properties.Priority : PanelPriority.None;
            }
        }

        protected override void OnPropertiesSet()
        {
        }
    }
}
