/*
 * A full-screen blocker driven by signals. BlockSignal activates it and makes it fully opaque when
 * its argument is true; UnblockSignal makes it transparent and inactive. It moves itself to be the
 * last sibling so it draws over the other children of its parent, and it adds its listeners in
 * Initialize and removes them in OnDestroy.
 */
namespace Zenlevel.HOG.UI
{
    using Zenlevel.HOG.Messaging;
    using UnityEngine;
    using UnityEngine.UI;

    public class BlockSignal : ASignal<bool>
    {

    }

    public class UnblockSignal : ASignal
    {

    }

    [RequireComponent(typeof(Image))]
    public class ScreenBlocker : MonoBehaviour
    {
        private Image image;
		
        /// <summary>
        /// The component attribute does not require this, but OnBlock and OnUnblock expect a
        /// CanvasGroup on the same object.
        /// </summary>
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            this.Initialize();
        }

        private void OnDestroy()
        {
            this.RemoveListeners();
        }

        public void Initialize()
        {
            this.FetchElements();
            this.VerifyPositioning();
            this.AddListeners();
        }

        private void FetchElements()
        {
            this.image = GetComponent<Image>();
            this.canvasGroup = GetComponent<CanvasGroup>();
        }

        private void AddListeners()
        {
            Signals.Get<BlockSignal>().AddListener(this.OnBlock);
            Signals.Get<UnblockSignal>().AddListener(this.OnUnblock);
        }

        private void RemoveListeners()
        {
            Signals.Get<BlockSignal>().RemoveListener(this.OnBlock);
            Signals.Get<UnblockSignal>().RemoveListener(this.OnUnblock);
        }

        public void SetBlockerColor(Color color)
        {
            image.color = color;
        }

        private void OnBlock(bool darken)
        {
            this.VerifyPositioning();
            // With false the alpha is left alone: it stays transparent after an unblock but keeps
            // an earlier darkening while the blocker is still active.
            if (darken)
            {
                this.canvasGroup.alpha = 1f;
            }
            this.gameObject.SetActive(true);
        }

        private void OnUnblock()
        {
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(false);
        }

        private void VerifyPositioning()
        {
            // Moves only when a sibling comes after it; a parent is expected to exist.
            if (this.transform.GetSiblingIndex() < this.transform.parent.childCount - 1)
            {
                this.transform.SetAsLastSibling();
            }
        }
    }
}
