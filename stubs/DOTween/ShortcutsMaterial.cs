// Stand-in for DOTween's Material shortcuts: colour and float properties, DOComplete.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutsMaterial
    {
        public static void DOComplete(this Material target, bool withCallbacks = false) { DOTween.Complete(target, withCallbacks); }

        public static Tweener DOColor(this Material m, Color endValue, string property, float duration)
        {
            return Tweener.To(m, () => m.GetColor(property), c => m.SetColor(property, c), endValue, duration, ShortcutExtensions.LerpC);
        }

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration)
        {
            return Tweener.To(m, () => m.GetFloat(property), f => m.SetFloat(property, f), endValue, duration, ShortcutExtensions.LerpF);
        }
    }
}
