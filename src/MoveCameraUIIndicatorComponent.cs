/*
 * Shows a looping finger hint until the camera is moved, then fades it out and destroys it. Unlike
 * the cookie hint, it compares against the previous frame's camera position, so it reacts to
 * movement per frame rather than to total distance.
 */
using Zenlevel.HOG;
using DG.Tweening;
using UnityEngine;

public class MoveCameraUIIndicatorComponent : MonoBehaviour {
    [SerializeField]
    RectTransform finger;
    CanvasGroup group;
    Tweener tween;
    CamController cam;
    Vector2 lastCamPos;

    [SerializeField]
    float xMoveAmount = 160;

    [SerializeField]
    Ease ease = Ease.InOutQuad;

    [SerializeField]
    private float camMoveDeltaToVanishX = 0.05f;

    [SerializeField]
    private float camMoveDeltaToVanishY = 0.05f;

    void Awake() {
        cam = FindObjectOfType<CamController>();
        group = GetComponent<CanvasGroup>();
        // Without a CamController the hint never fades.
        if(cam != null) {
            lastCamPos = new Vector2(cam.CurrentX, cam.CurrentY);
        }
    }

    void OnEnable() {
        tween = finger.DOAnchorPosX(xMoveAmount, 1, false).SetLoops(-1, LoopType.Yoyo).SetEase(ease);
    }

    void OnDisable() {
        tween.Kill(true);
    }

    void Update() {
        if(cam != null) {
            if(Mathf.Abs(lastCamPos.x - cam.CurrentX) > camMoveDeltaToVanishX || Mathf.Abs(lastCamPos.y - cam.CurrentY) > camMoveDeltaToVanishY) {
                Fade();
            }
            // The baseline advances every frame, so a slow drift that stays below the thresholds
            // on each frame never triggers the fade.
            lastCamPos.x = cam.CurrentX;
            lastCamPos.y = cam.CurrentY;
        }
    }

    void Fade() {
        group.DOFade(0, .2f).OnComplete(Kill);
    }

    void Kill() {
        Destroy(gameObject);
    }

}
