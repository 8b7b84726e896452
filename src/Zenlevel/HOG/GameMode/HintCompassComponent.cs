/*
 * Drives a draggable compass that guides the player toward one hidden object. StartLocating stores
 * the target, points the compass at it and plays a short wobble; Update begins tracking only after
 * the wobble ends. Each frame, Update measures the viewport distance between the target and the
 * last dragged pointer position. It tints the compass from red through yellow to green, hides it
 * and marks the object as close once within 0.1, and rotates it to face the target. While dragging
 * near a screen edge it also pans the camera through CamController, and a click outside a drag
 * dispatches a tap only when the object is close and active.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.IO;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PointerEventData = UnityEngine.EventSystems.PointerEventData;

namespace Zenlevel.HOG.GameMode
{
    public class HintCompassComponent : MonoBehaviour, IDragHandler, IPointerClickHandler, IEndDragHandler
    {
        [SerializeField]
        private GameObject compass;
        [SerializeField]
        private Image compassImage;
        [SerializeField]
        private Image locatorImage;

        /// <summary>
        /// Viewport position of the compass. It starts at the screen centre and follows the pointer
        /// during drags.
        /// </summary>
        private Vector3 mousePositionVp;
        private RectTransform rectTransform;

        private bool searching;
        private bool dragging;
        private HiddenObject hiddenObject;
        private bool objectClose;
        private CamController camController;

        public HiddenObject HiddenObject
        {
            get { return hiddenObject; }
        }


        public void OnDrag(PointerEventData eventData)
        {
            // Anchoring both corners at the pointer's viewport point places the component at that
            // normalized position in its parent.
            var pos = (Vector2)Camera.main.ScreenToViewportPoint(Input.mousePosition);
            rectTransform.anchorMin = pos;
            rectTransform.anchorMax = pos;
            dragging = true;

            mousePositionVp = pos;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            if (dragging)
                return;
            
            // objectClose is set by Update, so taps count only while the target is within 0.1 of
            // the compass.
            if (hiddenObject != null && hiddenObject.gameObject.activeInHierarchy && objectClose)
            {
                Zenlevel.HOG.Messaging.Signals.Get<ObjectTappedSignal>().Dispatch(hiddenObject, true);
            }
        }

        #region MonoBehaviour
        void Awake()
        {
            rectTransform = transform as RectTransform;

            camController = Utils.FindMonobehaviourUniqueOrNone<CamController>();
        }

        void Start ()
        {
            mousePositionVp = new Vector3(0.5f, 0.5f, 0f);
        }
        
        void Update ()
        {
            // searching turns true only when the StartLocating wobble completes, so hiddenObject
            // is set before any of this runs.
            if (!searching)
                return;

            var objPosVp = Camera.main.WorldToViewportPoint(hiddenObject.transform.position).WithZ(0f);
            var distance = Vector3.Distance(objPosVp, mousePositionVp);

            var maxDistance = 0.5f;
            var minDistance = 0.3f;
            var onTargetDistance = 0.02f;

            var fadeExponent = 0.5f;
            // Above 0.3 the colour goes from yellow to red, reaching red at 0.5. For example, 0.35
            // gives ((0.35 - 0.3) / 0.2)^0.5 = 0.5, halfway. Between 0.02 and 0.3 it goes from
            // green to yellow, and below 0.02 the colour is left unchanged.
            if (distance >= minDistance)
            {
                float fraction = Mathf.Clamp01(Mathf.Pow((distance - minDistance) / (maxDistance - minDistance), fadeExponent));
                var col = Color.Lerp(Color.yellow, Color.red, fraction);
                compassImage.color = locatorImage.color = col;
            }
            else if (distance >= onTargetDistance)
            {
                float fraction = Mathf.Clamp01(Mathf.Pow((distance - onTargetDistance) / (minDistance - onTargetDistance), fadeExponent));
                var col = Color.Lerp(Color.green, Color.yellow, fraction);
                compassImage.color = locatorImage.color = col;
            }
           
            if (distance < 0.1f)
            {
                compass.gameObject.SetActive(false);
                objectClose = true;
            }
            else
            {
                compass.gameObject.SetActive(true);
                objectClose = false;
            }


            compass.transform.rotation = GetTargetRotation();

            if (dragging)
            {
                Vector3 dir = Vector3.zero;
                Vector3 pos = Camera.main.ScreenToViewportPoint(InputManager.Instance.InputPosition);

                // The vertical border is the horizontal one times the aspect ratio. Each edge the
                // pointer is near adds 0.08 along that axis: positive at the left and bottom
                // edges, negative at the right and top.
                var borderWidth = 0.13f;
                var borderHeight = borderWidth * Camera.main.aspect;
                var panAmount = 0.08f;

                if (pos.x < borderWidth)
                {
                    dir += new Vector3(panAmount, 0);
                }
                if (pos.x > 1f - borderWidth)
                {
                    dir += new Vector3(-panAmount, 0);
                }
                if (pos.y < borderHeight)
                {
                    dir += new Vector3(0, panAmount);
                }
                if (pos.y > 1f - (borderHeight))
                {
                    dir += new Vector3(0, -panAmount);
                }
                
                // At a 16:9 aspect, a left-edge pan becomes about 0.08 × 0.3 / 1.78 ≈ 0.0135
                // horizontally, while a bottom-edge pan becomes 0.024 vertically.
                dir = Vector2.Scale(dir, new Vector2(0.3f / Camera.main.aspect, 0.3f));
                camController.DragHandlerImpl(dir, false);
                camController.Update();
            }
        }
        #endregion

        public void StartLocating(HiddenObject hiddenObject)
        {
            this.hiddenObject = hiddenObject;
            compass.transform.rotation = GetTargetRotation();
            // searching flips only when the half-second punch rotation completes.
            compass.transform.DOPunchRotation(new Vector3(0, 0, 90), 0.5f, 5, 1f).OnComplete(()=> { this.searching = true; });
        }

        private Quaternion GetTargetRotation()
        {
            var objPosVp = Camera.main.WorldToViewportPoint(hiddenObject.transform.position).WithZ(0f);
            // This is the angle of the vector from the target to the pointer. A pointer directly
            // right of the target gives 0 degrees, and one directly above gives 90.
            float zangle = Mathf.Rad2Deg * Mathf.Atan2(mousePositionVp.y - objPosVp.y, mousePositionVp.x - objPosVp.x);

            return Quaternion.Euler(0, 0, zangle);
        }
    }
}
