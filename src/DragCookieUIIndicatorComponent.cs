/*
 * Shows a looping hint that slides its image back and forth until the player moves the
 * post-process cookie, then fades the hint out and destroys it. Awake records the cookie offset
 * once as a fixed baseline, and Update measures the total drift from it.
 */
using Zenlevel.HOG;
using DG.Tweening;
using UnityEngine;

public class DragCookieUIIndicatorComponent : MonoBehaviour {
    [SerializeField]
    RectTransform image;
    Vector2 origCookieOffset;
    CanvasGroup group;
    Tweener tween;
    PostProcessor pp;

    [SerializeField]
    float xMoveAmount = 160;

    [SerializeField]
    Ease ease = Ease.InOutQuad;

    [SerializeField]
    private float cookieDragDeltaToVanishX = 0.1f;

    [SerializeField]
    private float cookieDragDeltaToVanishY = 0.1f;

    void Awake() {
        pp = Camera.main.GetComponent<PostProcessor>();
        group = GetComponent<CanvasGroup>();
        origCookieOffset = pp.CookieOffsetClamped;
    }

    void OnEnable() {
        // Endless yoyo between the current anchored x and xMoveAmount, one second per leg.
        tween = image.DOAnchorPosX(xMoveAmount, 1, false).SetLoops(-1, LoopType.Yoyo).SetEase(ease);
    }

    void OnDisable() {
        // Kill(true) completes the tween before removing it; this also runs when Fade destroys the
        // object.
        tween.Kill(true);
    }

    void Update() {
        // Leaving the threshold on either axis is enough.
        if(Mathf.Abs(origCookieOffset.x- pp.CookieOffsetClamped.x)> cookieDragDeltaToVanishX|| Mathf.Abs(origCookieOffset.y - pp.CookieOffsetClamped.y) > cookieDragDeltaToVanishY) {
            Fade();
        }
    }

    void Fade() {
        group.DOFade(0, .2f).OnComplete(delegate {
            Destroy(gameObject);
        });
    }
}
