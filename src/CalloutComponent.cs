/*
 * Pins a UI callout to a point in viewport space, beside a target RectTransform or, with no
 * target, at the offset alone. Setup fills the localized text and width from a CalloutVO, stores
 * target, side and offset in the serialized fields, and places the callout once. Update then
 * repeats the placement every frame from those fields, so the callout follows a moving target.
 * Awake must run before Setup, because placement writes through the cached rectTransform.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Tutorial;
using Zenlevel.Loca;
using UnityEngine;

public class CalloutComponent : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Text label;
    [SerializeField] private UnityEngine.UI.LayoutElement layoutElement;

    private RectTransform rectTransform;

    [SerializeField, Range(-1f, 1f)] private float offsetXVp = 0f;
    [SerializeField, Range(-1f, 1f)] private float offsetYVp = 0f;

    [SerializeField] private RectTransform _target;
    [SerializeField] private TooltipPosition _relativePosition;

    private void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    public void Setup(CalloutVO calloutVO)
    {
        label.text = Localization.GetLocaText(calloutVO.MessageLocaId);
        layoutElement.preferredWidth = calloutVO.PreferredWidth;
        offsetXVp = calloutVO.Offset.x;
        offsetYVp = calloutVO.Offset.y;
        _target = calloutVO.Target;
        _relativePosition = calloutVO.RelativePosition;
        SetPosition(_target, calloutVO.Offset, calloutVO.RelativePosition);
    }

    private void Update()
    {
        SetPosition(_target, new Vector2(offsetXVp, offsetYVp), _relativePosition);
    }

    private void SetPosition(RectTransform target, Vector2 offset, TooltipPosition relativePosition)
    {
        Vector2 pos = Vector2.zero;

        if (target != null)
        {
            Vector3[] targetTransformVertices = new Vector3[4];
            target.GetWorldCornersBLTLTRBR(targetTransformVertices);
            // Corner 0 is the origin, and the height and width come from corners 1 and 3, all in
            // UI-camera viewport units. Corners spanning (0.2,0.4) to (0.4,0.5) give a width of
            // 0.2 and a height of 0.1, so Right yields (0.4,0.45) and Top yields (0.3,0.5).
            Vector3 targetCamPos = UIManager.Instance.UICamera.WorldToViewportPoint(targetTransformVertices[0]);
            float height = UIManager.Instance.UICamera.WorldToViewportPoint(targetTransformVertices[1]).y - targetCamPos.y;
            float width = UIManager.Instance.UICamera.WorldToViewportPoint(targetTransformVertices[3]).x - targetCamPos.x;

            switch (relativePosition)
            {
                // None shares Left's anchor, which is the target's left edge at half height.
                case TooltipPosition.None:
                case TooltipPosition.Left:
                    pos = new Vector2(targetCamPos.x, targetCamPos.y + height / 2f);
                    break;

                case TooltipPosition.Right:
                    pos = new Vector2(targetCamPos.x + width, targetCamPos.y + height / 2f);
                    break;

                case TooltipPosition.Top:
                    pos = new Vector2(targetCamPos.x + width / 2f, targetCamPos.y + height);
                    break;

                case TooltipPosition.Bottom:
                    pos = new Vector2(targetCamPos.x + width / 2f, targetCamPos.y);
                    break;
            }
        }

        // The Y offset is scaled by the camera aspect: offsetYVp 0.1 at aspect 1.78 lifts pos.y by
        // about 0.178, while X is added unscaled.
        pos += new Vector2(offsetXVp, offsetYVp * UIManager.Instance.UICamera.aspect);

        rectTransform.SetPosViewport(pos);
    }
}
