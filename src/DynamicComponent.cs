/*
 * Places a UI element at a fixed viewport position taken from a DynamicUIElementVO, and re-applies
 * it when the offsets are edited in the inspector.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Tutorial;
using UnityEngine;

public class DynamicComponent : MonoBehaviour
{
    private RectTransform rectTransform;

    [SerializeField, Range(-1f, 1f)] private float offsetXVp = 0f;
    [SerializeField, Range(-1f, 1f)] private float offsetYVp = 0f;

    private void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    public void Setup(DynamicUIElementVO dynElementVO)
    {
        offsetXVp = dynElementVO.Offset.x;
        offsetYVp = dynElementVO.Offset.y;

        SetPosition(new Vector2(offsetXVp, offsetYVp));
    }

    private void OnValidate()
    {
        // rectTransform is set only in Awake, and until then there is nothing to move.
        if (rectTransform == null)
        {
            return;
        }
        SetPosition(new Vector2(offsetXVp, offsetYVp));
    }

    private void SetPosition(Vector2 offset)
    {
        // Y is scaled by the camera aspect, so offsets (0.5, 0.2) at aspect 1.5 give (0.5, 0.3).
        Vector2 pos = new Vector2(offsetXVp, offsetYVp * UIManager.Instance.UICamera.aspect);
        rectTransform.SetPosViewport(pos);
    }
}
