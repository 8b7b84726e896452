/*
 * Screen controller contract: an id, visibility, show with optional properties, hide animating by
 * default, and settable transition and close callbacks.
 */
using System;

namespace Zenlevel.HOG.UI
{
    public interface IUIScreenController
    {
        string ScreenId { get; set; }

        bool IsVisible { get; }

        void Show(IScreenProperties properties = null);
        void Hide(bool animate = true);

        Action<IUIScreenController> InTransitionFinished { get; set; }
        Action<IUIScreenController> OutTransitionFinished { get; set; }
        Action<IUIScreenController> CloseRequest { get; set; }
    }
}
