using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;

namespace Zenlevel.HOG.IO
{
    /// <summary> Manages inputs and allows for object pick events. </summary>
    public class InputManager : ASingleton<InputManager>
    {
        [FlagsAttribute]
        private enum InputState
        {
            None        = 0,
            Down        = 1 << 0,
            Up          = 1 << 1,
            Drag        = 1 << 2,
            Pinching    = 1 << 3,
            Click       = 1 << 4,
        }
        #region Events  

        /// <summary> Called on mouse button pressed outside of the UI. </summary>
        public event Action<Vector3> OnMouseDown;
        /// <summary> Called on mouse button released </summary>
        public event Action<Vector3> OnMouseUp;
        /// <summary> Called on mouse click </summary>
        public event Action<Vector3> OnClick;
        /// <summary> Called on mouse drag </summary>
        public event Action<Vector3> OnDrag;
        /// <summary> Called on two finger pinch with the pinch delta and the accumulated pinch. Values are normalized to the viewport. </summary>
        public event Action<float, float> OnPinch;
        /// <summary> Called on multiple finger twist. Values are measured in radians. </summary>
        public event Action<float> OnScrew;
        #endregion //Events     

        #region Properties
        private float minDragEpsilon { get { return (ASingleton<ConfigManager>.Instance != null) ? ASingleton<ConfigManager>.Instance.CameraMinDragEpsilon : 0.01f; } }

        /// <summary> flagged active between Down and Up if cursor was dragged around. </summary>
        public bool IsDragging          { get { return (state & InputState.Drag) == InputState.Drag; } }
        /// <summary> flagged active while mouse button is pressed. </summary>
        public bool IsMouseDown         { get { return (state & InputState.Down) == InputState.Down; } }
        /// <summary> flagged active when mouse button is released. </summary>
        public bool IsMouseUp           { get { return (state & InputState.Up) == InputState.Up; } }
        /// <summary> flagged active when a click just happened. </summary>
        public bool HasClicked          { get { return (state & InputState.Click) == InputState.Click; } }
        /// <summary> flagged active for reading pinch delta. </summary>
        public bool IsPinching          { get { return (state & InputState.Pinching) == InputState.Pinching; } }
        
        /// <summary> change of the pinch distance since the last frame. </summary>
        private float PinchDeltaNorm    { get; set; }
        /// <summary> movement in radians for angular velocity. </summary>
        private float ScrewThetaRadsDelta  { get; set; }
        /// <summary> distance to the last position. Only correct for one frame after OnDrag event. </summary>
        private Vector3 DragDeltaNormal { get; set; }
        #endregion //Properties

        #region Private Members
        private static readonly Vector3 NO_INPUT = new Vector3(-100.0f, -100.0f);
        private InputState state = InputState.None;
        private int uiLayerId;
        private float lastPinchNorm, totalPinchNorm, lastScrewThetaRads;
        private Vector3 lastMouseDownPosNormalized;
        private int lastTouchCount;

        /// <summary> Current pointer or touch position; invalid (&lt;0) if no input is made. </summary>
        public Vector3 InputPosition
        {
            get
            { 
                if (IsUsingTouch() && Input.touchCount > 0)
                {
                    return Input.GetTouch(0).position.ToVector3();
                }
                else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
                {
                    return Input.mousePosition;
                }

                return NO_INPUT;
            }
        }
        #endregion //Private Members

        #region Unity Functions
        protected override void Awake()
        {
            base.Awake();
            lastTouchCount = 0;
            uiLayerId = LayerMask.NameToLayer("UI");
        }

        private void Update()
        {
            if (null == Camera.main)
            {
                return;
            }

            Vector3 inputPos = InputPosition;

            if (HasClicked)
            {
                state &= ~InputState.Click; // only raise OnClick for one frame
            }

            if (IsValidInput(inputPos))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    state &= ~InputState.Up;

                    if (GetGameObjectUnderInputPos(inputPos, x => x.layer == uiLayerId) == null)
                    {
                        lastMouseDownPosNormalized = Camera.main.ScreenToViewportPoint(inputPos);

                        DragDeltaNormal = Vector3.zero;
                        state |= InputState.Down;

                        if (OnMouseDown != null)
                        {
                            OnMouseDown(inputPos);
                        }
                    }
                }
                else if (IsMouseDown)
                {
                    if (Input.GetMouseButton(0))
                    {
                        Vector3 newPos = Camera.main.ScreenToViewportPoint(inputPos);
                        DragDeltaNormal = newPos - lastMouseDownPosNormalized;
                        lastMouseDownPosNormalized = newPos;
                        bool isTapDown = Input.touchCount == 1 && Input.touchCount == lastTouchCount;

                        if (!IsUsingTouch() || isTapDown)
                        {
                            if ((state & InputState.Drag) != 0 || DragDeltaNormal.sqrMagnitude * 10.0f > (minDragEpsilon * Time.deltaTime))
                            {
                                state |= InputState.Drag;

                                if (OnDrag != null)
                                {
                                    OnDrag(DragDeltaNormal);
                                }
                            }
                        }
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        if (IsMouseDown && !IsDragging && !IsPinching)
                        {
                            state |= InputState.Click;

                            if (OnClick != null)
                            {
                                OnClick(inputPos);
                            }
                        }

                        state |= InputState.Up;

                        // no more drag nor pinch after button release
                        state &= ~InputState.Down;
                        state &= ~InputState.Drag;
                        DragDeltaNormal = Vector3.zero;

                        if (OnMouseUp != null)
                        {
                            OnMouseUp(inputPos);
                        }
                    }
                }
            }
            else if (IsDragging)
            {
                state &= ~InputState.Drag;
                DragDeltaNormal = Vector3.zero;
            }

            if (Input.touchCount >= 2 && IsDragging)
            {
                state &= ~InputState.Drag;
            }

            if (Input.touchCount == 2 && GetGameObjectUnderInputPos(inputPos, x => x.layer == uiLayerId) == null)
            {
                Vector3 pos1 = Camera.main.ScreenToViewportPoint(Input.touches[0].position);
                Vector3 pos2 = Camera.main.ScreenToViewportPoint(Input.touches[1].position);
                float normalizedPinchDist = (pos1 - pos2).sqrMagnitude;
                Vector2 normalizedDiff = (pos1 - pos2).normalized;
                float screwThetaRads = Mathf.Sign(Utils.PerpDot(normalizedDiff, Vector2.right)) * Mathf.Acos(Vector2.Dot(normalizedDiff, Vector2.right));

                if (!IsPinching)
                {
                    state |= InputState.Pinching;
                    lastPinchNorm = normalizedPinchDist;
                    totalPinchNorm = 0.0f;
                    lastScrewThetaRads = screwThetaRads;
                }
                else
                {
                    PinchDeltaNorm = normalizedPinchDist - lastPinchNorm;
                    lastPinchNorm = normalizedPinchDist;

                    if (Mathf.Abs(PinchDeltaNorm) < minDragEpsilon)
                    {
                        totalPinchNorm = 0.0f;
                    }   
                    else
                    { 
                        totalPinchNorm += PinchDeltaNorm;
                    }

                    ScrewThetaRadsDelta = screwThetaRads - lastScrewThetaRads;
                    lastScrewThetaRads = screwThetaRads;
                }       

                if (OnPinch != null)
                {
                    OnPinch(PinchDeltaNorm, totalPinchNorm);                    
                }

                if (OnScrew != null)
                {
                    OnScrew(ScrewThetaRadsDelta);
                }
            }
            else if (IsPinching)
            {
                if (Input.touchCount < 2)
                {
                    state &= ~InputState.Pinching;
                }

                lastPinchNorm = 0.0f;
                totalPinchNorm = 0.0f;
                lastScrewThetaRads = 0.0f;
            }

            PinchDeltaNorm = 0.0f;
            ScrewThetaRadsDelta = 0.0f;
            lastTouchCount = Input.touchCount;
        }

        void LateUpdate()
        {
        }
        #endregion // Unity Functions

        /// <summary>
        ///   Returns the first GameObject under the input position that matches the given predicate, or null.
        /// </summary>
        public GameObject GetGameObjectUnderInputPos(Vector3 inputPos, Predicate<GameObject> predicate)
        {
            if (EventSystem.current == null)
            {
                return null;
            }

            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            pointerData.position = inputPos;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, results);

            for (int i = 0, size = results.Count; i < size; ++i)
            {
                if (predicate(results[i].gameObject))
                {
                    return results[i].gameObject;
                }
            }

            return null;
        }

        private bool IsValidInput(Vector3 inputPos)
        {
            return !(inputPos.x < 0 && inputPos.y < 0);
        }

        private static bool IsUsingTouch()
        {
#if (UNITY_EDITOR)
            bool isUsingTouch = false;
#elif (UNITY_ANDROID || UNITY_IPHONE)
            bool isUsingTouch = true;
#else
            bool isUsingTouch = false;
#endif
            return isUsingTouch;
        }
    }
}
