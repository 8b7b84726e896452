/*
 * Sizes four surrounding rects so they cover the screen outside a target rect, leaving a gap
 * around it. Show can swap the target before activating the object, and Hide deactivates it.
 * Update redoes the layout whenever the target's world position has moved since the last layout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Tutorial
{
    /// <summary>
    /// This component is used to block part of the UI by placing rects to it's sides.
    /// </summary>
    public class TutorialBlockerComponent : MonoBehaviour
    {
        [SerializeField]
        private RectTransform left;

        [SerializeField]
        private RectTransform right;

        [SerializeField]
        private RectTransform top;

        [SerializeField]
        private RectTransform bottom;

        [SerializeField]
        private RectTransform target;

        [SerializeField]
        private Vector2 offset;

        /// <summary>
        /// Last world position laid out. Only position is compared, so a change in size or canvas
        /// scale alone does not trigger a new layout.
        /// </summary>
        private Vector3 targetPosition;

        public RectTransform Target
        {
            get
            {
                return this.target;
            }

            set
            {
                this.target = value;
            }
        }

        public Vector2 Offset
        {
            get
            {
                return this.offset;
            }

            set
            {
                this.offset = value;
            }
        }

        /// <summary>
        ///  Optionally, set the Target Rect Transform before showing the component.
        /// </summary>
        public void Show(RectTransform targetRectTransform = null)
        {
            if (targetRectTransform != null)
            {
                this.Target = targetRectTransform;
            }

            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void Update()
        {
            if (this.target != null)
            {
                var pos = this.target.position;

                if (pos != this.targetPosition)
                {
                    this.targetPosition = pos;

                    pos = UIManager.Instance.UICamera.WorldToScreenPoint(pos);

                    // Turns screen pixels into canvas units and adds the serialized offset.
                    pos /= UIManager.Instance.MainCanvas.scaleFactor;
                    pos += new Vector3(this.offset.x, this.offset.y, 0.0f);

                    this.left.sizeDelta = new Vector2(pos.x - this.target.rect.width / UIManager.Instance.MainCanvas.scaleFactor / 2.0f, 0.0f);
                    this.bottom.sizeDelta = new Vector2(0, pos.y - this.target.rect.height / UIManager.Instance.MainCanvas.scaleFactor / 2.0f);
                    // Example: screen width 1080, scale 2, target at pixel 540 with rect width 100
                    // and no offset. Then pos.x is 270 and the half width is 25, so left and right
                    // are each 245 wide.
                    this.right.sizeDelta = new Vector2(Mathf.Abs((Screen.width / UIManager.Instance.MainCanvas.scaleFactor) - pos.x) - this.target.rect.width / UIManager.Instance.MainCanvas.scaleFactor / 2.0f, 0);
                    this.top.sizeDelta = new Vector2(0, Mathf.Abs((Screen.height / UIManager.Instance.MainCanvas.scaleFactor) - pos.y) - this.target.rect.height / UIManager.Instance.MainCanvas.scaleFactor / 2.0f);
                }
            }
        }
    }
}
