/*
 * Keeps an arrow graphic beside a target rect in viewport coordinates, bobbing away from the
 * target and rotated to match the chosen side. Setup copies an ObjectHighlightVO and places the
 * arrow at once, and LateUpdate repeats the placement each frame so the arrow follows its target.
 * Without a target, the two offsets are used directly as a viewport position with a 0.1 by 0.1
 * box.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Tutorial
{
    public class UIArrowComponent : MonoBehaviour
    {
        [SerializeField]
        private RectTransform arrowGraphic;

        [SerializeField]
        private RectTransform target;

        [SerializeField]
        private TooltipPosition relativePos;

        [SerializeField]
        [Range(-1f, 1f)]
        private float offsetXVp;

        [SerializeField]
        [Range(-1f, 1f)]
        private float offsetYVp;

        [SerializeField]
        private float amplitude;

        [SerializeField]
        private float speed;

        [SerializeField]
        private RectTransform exclamationImage;

        public void Setup(ObjectHighlightVO vo)
        {
            this.target = vo.Target;
            this.relativePos = vo.RelativePosition;
            this.offsetXVp = vo.Offset.x;
            this.offsetYVp = vo.Offset.y;
            this.amplitude = vo.Amplitude;
            this.speed = vo.Speed;

            this.SetPosition();
        }

        private void LateUpdate()
        {
            this.SetPosition();
        }

        private void SetPosition()
        {
            Vector3 worldSpot = new Vector3(this.offsetXVp, this.offsetYVp, 0);
            float vpW = 0.1f;
            float vpH = 0.1f;

            Vector3[] corners = new Vector3[4];

            if (this.target != null)
            {
                // corners[0] is used as the origin, corners[1] for the height and corners[3] for
                // the width, all converted to viewport space.
                Utils.GetWorldCornersBLTLTRBR(this.target, corners);

                worldSpot = UIManager.Instance.UICamera.WorldToViewportPoint(corners[0]);
                vpH = UIManager.Instance.UICamera.WorldToViewportPoint(corners[1]).y - worldSpot.y;
                vpW = UIManager.Instance.UICamera.WorldToViewportPoint(corners[3]).x - worldSpot.x;
            }

            var offset = Vector2.zero;

            // The sine is mapped into 0..1, so the bob runs from 0 to a tenth of amplitude; an
            // amplitude of 1 peaks at 0.1 viewport units.
            var amplitude = (Mathf.Sin(Time.time * this.speed) * 0.5f + 0.5f) * this.amplitude / 10.0f;

            switch (this.relativePos)
            {
                case TooltipPosition.None:
                case TooltipPosition.Left:
                    offset = new Vector2(worldSpot.x - amplitude, worldSpot.y + vpH / 2.0f);
                    // Rotation goes on this transform while position goes on arrowGraphic; None is
                    // handled like Left.
                    this.transform.rotation = Quaternion.Euler(0, 0, 0);
                    break;
                case TooltipPosition.Right:
                    offset = new Vector2(worldSpot.x + vpW + amplitude, worldSpot.y + vpH / 2.0f);
                    this.transform.rotation = Quaternion.Euler(0, 0, 180);
                    break;
                case TooltipPosition.Top:
                    offset = new Vector2(worldSpot.x + vpW / 2.0f, worldSpot.y + vpH + amplitude);
                    this.transform.rotation = Quaternion.Euler(0, 0, -90);
                    break;
                case TooltipPosition.Bottom:
                    offset = new Vector2(worldSpot.x + vpW / 2.0f, worldSpot.y - amplitude);
                    this.transform.rotation = Quaternion.Euler(0, 0, 90);
                    break;
                default:
                    break;
            }

            if (this.target != null)
            {
                // The y offset is scaled by the camera's width-to-height ratio, so at 16:9 an
                // offset of 0.1 becomes about 0.178.
                offset += new Vector2(this.offsetXVp, this.offsetYVp * UIManager.Instance.UICamera.aspect);
            }

            Utils.SetPosViewport(this.arrowGraphic, offset);

            // Resets the exclamation image to zero world rotation so it stays upright whichever
            // side the arrow turns to.
            this.exclamationImage.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
