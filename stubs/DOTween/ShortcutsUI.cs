// Stand-in for DOTween's UI module: fades and colours on CanvasGroup and Graphic, Image fill, LayoutElement min size.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return Tweener.To(g, () => g.alpha, a => g.alpha = a, endValue, duration, ShortcutExtensions.LerpF);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Tweener.To(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration, ShortcutExtensions.LerpF);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return Tweener.To(g, () => g.color, c => g.color = c, endValue, duration, ShortcutExtensions.LerpC);
        }

        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
        {
            return Tweener.To(i, () => i.fillAmount, f => i.fillAmount = f, endValue, duration, ShortcutExtensions.LerpF);
        }

        public static Tweener DOMinSize(this LayoutElement l, Vector2 endValue, float duration)
        {
            return Tweener.To(l, () => new Vector2(l.minWidth, l.minHeight), v => { l.minWidth = v.x; l.minHeight = v.y; }, endValue, duration, ShortcutExtensions.LerpV2);
        }
    }
}
