/*
 * Registers its RectTransform with UIManager's highlighting while enabled; OnEnable and OnDisable
 * pair the start and stop calls.
 */
using UnityEngine;

namespace Zenlevel.HOG.UI.Tutorial
{
    [RequireComponent(typeof(RectTransform))]
    public class MakeAlwaysVisibleUIComponent : MonoBehaviour
    {
        private void OnEnable()
        {
            ASingleton<UIManager>.Instance.StartHighlightingUIElement(transform as RectTransform);

        }
        private void OnDisable()
        {
            ASingleton<UIManager>.Instance.StopHighlightingUIElement(transform as RectTransform);
        }
    }
}
