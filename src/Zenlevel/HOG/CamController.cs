using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Zenlevel.HOG.IO;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.RestrictionSystem;

namespace Zenlevel.HOG
{
    [ExecuteInEditMode]
    public class CamController : MonoBehaviour
    {
        [System.Serializable]
        public struct JumpAndDollyParams
        {
            public float jumpBackDist;
            public bool doDolly;
            public float dollyDist;
            public bool originalCameraIsDollyTarget;
        }

        private static readonly float sensitivityFudgeX = 2000f;
        private static readonly float sensitivityFudgeY = 2000f;
        private static readonly float referenceAspect = 1.777f;

        [SerializeField]
        private bool enableRotation;

        [SerializeField]
        [Range(-1, 1)]
        private float x;
        [SerializeField]
        [Range(-1, 1)]
        private float y;

        [SerializeField]
        private float sensitivityX = 1;

        [SerializeField]
        private float sensitivityY = 1;

        private bool inverted = true;
        private bool canDragCamera = true;

        [SerializeField][HideInInspector]
        private Transform verticalBounds;
        [SerializeField][HideInInspector]
        private Transform horizontalBounds;

        // EDIT THESE CONVERGING
        [SerializeField][HideInInspector]
        private Transform leftEndRotation;

        [SerializeField][HideInInspector]
        private Transform rightEndRotation;

        [SerializeField][HideInInspector]
        private Transform bottomEndRotation;

        [SerializeField][HideInInspector]
        private Transform topEndRotation;

        [SerializeField][HideInInspector]
        private Transform topLeftRotation;

        [SerializeField][HideInInspector]
        private Transform bottomLeftRotation;

        [SerializeField][HideInInspector]
        private Transform bottomRightRotation;

        [SerializeField][HideInInspector]
        private Transform topRightRotation;

        [SerializeField][HideInInspector]
        private Transform center;

        // this is for editor debug only
        [SerializeField]
        private float visualNearDist;

        [SerializeField]
        private float visualFarDist;

        // END EDIT THESE CONVERGING

        [SerializeField]
        private float minFoV;

        [SerializeField]
        private float maxFoV;

        [SerializeField]
        private float fov; // straight angle

        // dragging around
        private float spillageX;
        private float spillageY;
        private Coroutine unSpillCoInstance;

        [SerializeField]
        private float zoomDeltaFoV = 10f;

        [Range(0, 1)]
        [SerializeField]
        private float zoomedInCameraSpeedModifier = 0.75f;
        [SerializeField]
        private float depth = 2;

        [SerializeField][HideInInspector]
        private AnimationCurve controller; // the tool does not need this...

        private Camera camera;
        private PostProcessor pp;
        private float cameraSpeedModifier = 1f;
        private bool cameraIsAutoMoving = false;
        private bool inPhotoMode = false;
        private int enableCount = 0;

        // cameras the original camera position plane represents the zero of the dolly jump
        private Plane originalCameraPlane;
        private float originalFoV;

        private bool zoomedIn = false;
        private Coroutine zoomCo;

        #region control enable/disable flag
        public void IncrementEnabledFlag()
        {
            enableCount++;

            enabled = enableCount >= 0;
        }

        public void DecrementEnabledFlag()
        {
            enableCount--;

            enabled = enableCount >= 0;
        }
        #endregion
#region Debug
        public class DebugCameraStuff : CheatMenu.CheatMenu.Item
        {
            private CamController camController;
            public DebugCameraStuff()
            {
                camController = Utils.FindMonobehaviourUniqueOrNone<CamController>();

                if (camController == null)
                {
                    return;
                }

                { // FoV
                    this.FoVSliderInitial = (camController.fov - camController.minFoV) / (camController.maxFoV - camController.minFoV);
                }
                { // Invert
                    this.InvertInitial = camController.inverted;
                }
                { // Sensitvity X
                    this.SensitivitySliderXInitial = camController.sensitivityX;
                }
                { // Sensitvity Y
                    this.SensitivitySliderYInitial = camController.sensitivityY;
                }
                { // Zoomed-in camera speed modifier
                    this.ZoomedInCameraSpeedModifierInitial = camController.zoomedInCameraSpeedModifier;
                }
            }

            public override bool IsValid()
            {
                return camController != null;
            }

            #region Zoom
            public float FoVSliderInitial { get; private set; }

            [CheatMenu.CheatMenu.Slider("FoV", 0f, 1f)]
            public void FoVSlider(float sliderVal)
            {
                camController.ChangeFoV(sliderVal);
            }
            #endregion

            #region Invert
            public bool InvertInitial { get; private set; }

            [CheatMenu.CheatMenu.Toggle("Invert Camera")]
            public void Invert(bool val)
            {
                camController.SetInverted(val);
            }
            #endregion

            #region SensitvityX
            public float SensitivitySliderXInitial { get; private set; }

            [CheatMenu.CheatMenu.Slider("Sensitivity X", 0.0f, 0.6f, 0.15f)]
            public void SensitivitySliderX(float sliderValX)
            {
                camController.ChangeSensitivityX(sliderValX);
            }
            #endregion

            #region SensitvityY
            public float SensitivitySliderYInitial { get; private set; }

            [CheatMenu.CheatMenu.Slider("Sensitivity Y", 0.0f, 0.6f, 0.15f)]
            public void SensitivitySliderY(float sliderValY)
            {
                camController.ChangeSensitivityY(sliderValY);
            }
            #endregion

            #region ZoomedInCameraSpeedModifier
            public float ZoomedInCameraSpeedModifierInitial { get; private set; }

            [CheatMenu.CheatMenu.Slider("Zoomed In Camera Speed Modifier", 0f, 1f, 1f)]
            public void ZoomedInCameraSpeedModifier(float sliderVal)
            {
                camController.ChangeZoomedInCameraSpeedModifier(sliderVal);
            }
            #endregion

            [CheatMenu.CheatMenu.Slider("Min Drag Epsilon", 0.0f, 0.33f, 0.01f)]
            public void MovementEpsilon(float sliderVal)
            {
                ConfigManager.Instance.CameraMinDragEpsilon = sliderVal;
            }
        }
#endregion


        // always the *true* value
        // NOT clamped to 0..1, gamma corrected etc
        // from -1 .. 1
        public float CurrentX
        {
            get { return x; }
        }

        public float CurrentY
        {
            get { return y; }
        }


        private void Awake()
        {
            camera = GetComponentInChildren<Camera>();
            pp = Camera.main.GetComponent<PostProcessor>();

            Signals.Get<RestrictionChangedSignal>().AddListener( OnRestrictionsChange );
            Signals.Get<StartGameModeSignal>().AddListener( OnStartGameMode );
            Signals.Get<GameModeEndedSignal>().AddListener( OnGameModeEnded );
            Signals.Get<SetCameraXYSignal>().AddListener( OnSetXY );
            Signals.Get<JumpAndDollySignal>().AddListener( OnJumpAndDolly );

 			// zero out the children camera in the unity editor but keep it for the game
			if (Application.isPlaying) {
				foreach (Transform child in transform) {
					if (child.gameObject != Camera.main.gameObject) {
						child.gameObject.SetActive (false);
					}
				}
			}

            originalCameraPlane = new Plane(transform.forward, transform.position);
            originalFoV = fov;

            // allow developer adjusting the editor values from the HOGSettings
            cameraSpeedModifier = Settings.HOGSettings.GetFloat("camera_speed", cameraSpeedModifier);
        }

        private void OnDestroy()
        {
            Signals.Get<RestrictionChangedSignal>().RemoveListener( OnRestrictionsChange );
            Signals.Get<StartGameModeSignal>().RemoveListener( OnStartGameMode );
            Signals.Get<GameModeEndedSignal>().RemoveListener( OnGameModeEnded );
            Signals.Get<SetCameraXYSignal>().RemoveListener( OnSetXY );
            Signals.Get<JumpAndDollySignal>().RemoveListener( OnJumpAndDolly );
        }

        private void OnStartGameMode(GameModeType gameMode, IGameModeStartupData startupData)
        {
            if (gameMode == GameModeType.Photo) {
                inPhotoMode = true;
            }
        }

        private void OnGameModeEnded(GameModeType gameMode, GameModeEndedVO gameModeEndedVO)
        {
            if (gameMode == GameModeType.Photo) {
                inPhotoMode = false;
            }

            ForceExitZoomMode();
        }

        public void ForceExitZoomMode()
        {
            if (zoomedIn) {
                zoomCo = StartCoroutine(ZoomCo(false, 0f));
            }
        }

        private void OnEnable()
        {
            if(Application.isPlaying)
            {
            	InputManager.Instance.OnMouseUp += OnMouseUp;
            	if (canDragCamera)
            	{
            		InputManager.Instance.OnDrag += OnDragHandler;
            		InputManager.Instance.OnPinch += OnPinch;
            	}
            	
            	CheckCameraRestriction();
            }
        }

        private void OnDisable()
        {
            if (Application.isPlaying)
            {
                InputManager.Instance.OnDrag -= OnDragHandler;
                InputManager.Instance.OnMouseUp -= OnMouseUp;
                InputManager.Instance.OnPinch -= OnPinch;
            }
        }

        private void Start()
        {
            NormalizeAspectRatio(camera);
        }

        public static void NormalizeAspectRatio(Camera cam) {
            float aspect = (float)cam.pixelWidth / (float)cam.pixelHeight;

            float fov = 2 * Mathf.Atan(referenceAspect / aspect * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad)) * Mathf.Rad2Deg;

            cam.fieldOfView = fov;
            cam.aspect = aspect;
        }

        public void Update()
        {
            {
                // -- reset these position to be snapped exactly to the .z=0 plane
                center.localPosition = center.localPosition.WithZ(0);
                leftEndRotation.localPosition = new Vector3(leftEndRotation.localPosition.x, center.localPosition.y, 0);
                rightEndRotation.localPosition = new Vector3(rightEndRotation.localPosition.x, center.localPosition.y, 0);
                bottomEndRotation.localPosition = new Vector3(center.localPosition.x, bottomEndRotation.localPosition.y, 0);
                topEndRotation.localPosition = new Vector3(center.localPosition.x, topEndRotation.localPosition.y, 0);
            }
            {                
                // -- set y rotationss on the x axis rotations (and vice versa, x->y)
                leftEndRotation.localEulerAngles = new Vector3(0, leftEndRotation.localEulerAngles.y, 0);
                rightEndRotation.localEulerAngles = new Vector3(0, rightEndRotation.localEulerAngles.y, 0);
                bottomEndRotation.localEulerAngles = new Vector3(bottomEndRotation.localEulerAngles.x, 0, 0);
                topEndRotation.localEulerAngles = new Vector3(topEndRotation.localEulerAngles.x, 0, 0);
            }
            {
                // move helpers into place
                topLeftRotation.localPosition = leftEndRotation.localPosition + (topEndRotation.localPosition - center.localPosition);
                bottomLeftRotation.localPosition = leftEndRotation.localPosition + (bottomEndRotation.localPosition - center.localPosition);
                bottomRightRotation.localPosition = rightEndRotation.localPosition + (bottomEndRotation.localPosition - center.localPosition);
                topRightRotation.localPosition = rightEndRotation.localPosition + (topEndRotation.localPosition - center.localPosition);
            }

            // USER INPUT
            /// -- Position
            var xNormalized = x * .5f + .5f;
            var yNormalized = y * .5f + .5f;

            var verticalFoV = originalFoV;
        	var horizFoV = fov;

        	var gainedOverOriginal = (depth) * ( Mathf.Tan(verticalFoV / 2 * Mathf.Deg2Rad) - Mathf.Tan(horizFoV / 2 * Mathf.Deg2Rad) );

        	var deltaZDistanceHoriz = gainedOverOriginal * camera.aspect;

            var xDistance = rightEndRotation.transform.localPosition.x - leftEndRotation.transform.localPosition.x;
            var yDistance = topEndRotation.transform.localPosition.y - bottomEndRotation.transform.localPosition.y;

            // now handle up-front working out of distance required to move any direction given the current z / fov

            // normalized value through mid cam positions at full fov...
            // this resolves to offset positions to be interpolated across and up
            var leftMidCamera = Vector3.Lerp(bottomLeftRotation.localPosition + new Vector3(-deltaZDistanceHoriz, -gainedOverOriginal, 0),
                                             bottomRightRotation.localPosition + new Vector3(deltaZDistanceHoriz, -gainedOverOriginal, 0), xNormalized);

            var rightMidCamera = Vector3.Lerp(topLeftRotation.localPosition + new Vector3(-deltaZDistanceHoriz, gainedOverOriginal, 0),
                                              topRightRotation.localPosition + new Vector3(deltaZDistanceHoriz, gainedOverOriginal, 0), xNormalized);

            camera.transform.localPosition = Vector3.Lerp(leftMidCamera, rightMidCamera, yNormalized);

            /// -- Rotation
            if (enableRotation)
            {
                var yAngleDistance = UnityEulerToEuler(rightEndRotation.localEulerAngles.y) - UnityEulerToEuler(leftEndRotation.localEulerAngles.y);
                var yDeltaDistanceMidCam = (yAngleDistance / xDistance) * deltaZDistanceHoriz;

                var xAngleDistance = UnityEulerToEuler(topEndRotation.localEulerAngles.x) - UnityEulerToEuler(bottomEndRotation.localEulerAngles.x);
                var xDeltaDistanceMidCam = (xAngleDistance / yDistance) * gainedOverOriginal;

                var yRotationWithZoom = LerpEuler(leftEndRotation.localEulerAngles.y - yDeltaDistanceMidCam,
                    rightEndRotation.localEulerAngles.y + yDeltaDistanceMidCam, xNormalized);

                var xRotationWithZoom = LerpEuler(bottomEndRotation.localEulerAngles.x - xDeltaDistanceMidCam,
                    topEndRotation.localEulerAngles.x + xDeltaDistanceMidCam, yNormalized);

                camera.transform.localEulerAngles = new Vector3(xRotationWithZoom, yRotationWithZoom, 0);            
            }
        }

        public static float UnityEulerToEuler(float degrees)
        {
            return degrees > 180 ? (degrees - 360) : degrees;
        }

        private static float LerpEuler(float left, float right, float ratio)
        {
            left = UnityEulerToEuler(left);
            right = UnityEulerToEuler(right);
            return Mathf.Lerp(left, right, ratio);
        }
#region Camera Input
        // public wrapper handler for correct dispatch
        public void OnDragHandler( Vector3 dragDeltaNormal )
        {
            // don't allow any control when the camera is autoing
            if (!cameraIsAutoMoving)
            {
                DragHandlerImpl(dragDeltaNormal, true);
            }
        }

        public void DragHandlerImpl(Vector3 dragDeltaNormal, bool doStretch) {
            var invertFactor = inverted ? -1f : 1f;

            Vector2 screenToUnitsScale = new Vector2(Screen.width, Screen.height) / Utils.GetDPISafe();
            Vector2 screenToUnitsSurfaceSize = new Vector2(4.436f, 2.49f);
            Vector2 screenToUnitsScaleAdjustment = new Vector2(screenToUnitsSurfaceSize.x / screenToUnitsScale.x, screenToUnitsSurfaceSize.y / screenToUnitsScale.y);

            var deltaX = dragDeltaNormal.x * Time.deltaTime * screenToUnitsScale.x * 326 * sensitivityX * cameraSpeedModifier * invertFactor * screenToUnitsScaleAdjustment.x;
            var deltaY = dragDeltaNormal.y * Time.deltaTime * screenToUnitsScale.y * 326 * sensitivityY * cameraSpeedModifier * invertFactor * screenToUnitsScaleAdjustment.y;
            if (zoomedIn) {
                deltaX *= zoomedInCameraSpeedModifier;
                deltaY *= zoomedInCameraSpeedModifier;
            }

            // handle pulling/stretching via designer controls, don't do it in photo mode, we stay anchored in photo mode
            if(!inPhotoMode && doStretch)
            {
                var SPILL_AMOUNT = .2f;

                if (Mathf.Abs(x+deltaX) > 1 || (Mathf.Sign(spillageX) != Mathf.Sign(deltaX) && !Mathf.Approximately(spillageX, 0)) ) {
                    spillageX += deltaX;
                }
                
                spillageX = spillageX.ClampMagnitude(SPILL_AMOUNT);

                if (Mathf.Abs(y+deltaY) > 1 || (Mathf.Sign(spillageY) != Mathf.Sign(deltaY) && !Mathf.Approximately(spillageY, 0)) ) {
                    spillageY += deltaY;
                }

                spillageY = spillageY.ClampMagnitude(SPILL_AMOUNT);

				// do not allow non stretching due to ease off functions
				if (unSpillCoInstance != null) { 
					StopCoroutine(unSpillCoInstance);
					unSpillCoInstance = null;
				}

                pp.SetStretchFactors(spillageX, spillageY);
            }

            x = Mathf.Clamp(x + deltaX, -1, 1);
            y = Mathf.Clamp(y + deltaY, -1, 1);
        }

        private void OnMouseUp(Vector3 pos)
        {
            if(unSpillCoInstance == null)
            {
                unSpillCoInstance = StartCoroutine(UnSpillCo());
            }
        }

        private void OnPinch(float pinchDeltaNormal, float totalPinchNorm) {
            if (totalPinchNorm > 0.1f && !zoomedIn && zoomCo == null) {
                zoomCo = StartCoroutine(ZoomCo(true, 0.2f));
            } else if (totalPinchNorm < -0.1f && zoomedIn && zoomCo == null) {
                zoomCo = StartCoroutine(ZoomCo(false, 0.2f));
            }
        }
#endregion
#region Camera Movement
        private IEnumerator ZoomCo(bool zoom, float durationSecs) {
            if (zoom) {
                pp.SetSpotlightEnabled(0, true);
                pp.SpotlightDarkness = 0;
                pp.SetSpotlightParams(0, new Vector3(0.5f, 0.5f, 0), 1.3f, 1.3f, 1f);

                var verticalFoV = originalFoV;
                var horizFoV = fov;
                var testFoV = fov - zoomDeltaFoV;

                var gainedOverOriginalVertical = depth * (Mathf.Tan(verticalFoV / 2 * Mathf.Deg2Rad) - Mathf.Tan(testFoV / 2 * Mathf.Deg2Rad));
                var gainedOverOriginal = gainedOverOriginalVertical;
                var deltaZDistanceHoriz = gainedOverOriginal * camera.aspect;

                float beginX = x;
                float beginY = y;

                var desiredCameraPos = camera.transform.localPosition;

                var endX = Mathf.Lerp(-1, 1, (desiredCameraPos.x - (leftEndRotation.localPosition.x - deltaZDistanceHoriz)) / ((rightEndRotation.localPosition.x - leftEndRotation.localPosition.x) + 2 * deltaZDistanceHoriz ) );
                var endY = Mathf.Lerp(-1, 1, (desiredCameraPos.y - (bottomEndRotation.localPosition.y - gainedOverOriginal)) / ((topEndRotation.localPosition.y - bottomEndRotation.localPosition.y) + 2 * gainedOverOriginal ) );

                yield return StartCoroutine(Utils.Tween(
                    durationSecs,
                    (float r) => {
                        camera.fieldOfView = fov = Mathf.Lerp(originalFoV, originalFoV - zoomDeltaFoV, r);
                        x = Mathf.Lerp(beginX, endX, r);
                        y = Mathf.Lerp(beginY, endY, r);
                        pp.SpotlightDarkness = Mathf.Lerp(1, 0.1f, r);
                    }));

                zoomedIn = true;
                Signals.Get<CameraZoomedIn>().Dispatch();
            } else {
                float beginX = x;
                float beginY = y;

                var desiredCameraPos = camera.transform.localPosition;

                var endX = Mathf.Lerp(-1, 1, (desiredCameraPos.x - leftEndRotation.localPosition.x) / (rightEndRotation.localPosition.x - leftEndRotation.localPosition.x));
                var endY = Mathf.Lerp(-1, 1, (desiredCameraPos.y - bottomEndRotation.localPosition.y) / (topEndRotation.localPosition.y - bottomEndRotation.localPosition.y));

                Action<float> tweenAction = (float r) => {
                    camera.fieldOfView = fov = Mathf.Lerp(originalFoV - zoomDeltaFoV, originalFoV, r);
                    x = Mathf.Lerp(beginX, endX, r);
                    y = Mathf.Lerp(beginY, endY, r);
                    pp.SpotlightDarkness = Mathf.Lerp(0.1f, 1f, r);
                };

				// kind of a hack, but this allows us to zero out the tween for instant no anim, which should also have no coroutine wait
				if (Mathf.Approximately(durationSecs, 0)) {
					tweenAction.Invoke(1f);
				} else {
	                yield return StartCoroutine(Utils.Tween(durationSecs, tweenAction));
				}

                pp.SetSpotlightEnabled(0, false);
                pp.SpotlightDarkness = 0.5f;

                zoomedIn = false;
                Signals.Get<CameraZoomedOut>().Dispatch();
            }

            zoomCo = null;
        }

        private IEnumerator UnSpillCo() {
        	var minX = spillageX < 0 ? -0.2f : 0;
        	var maxX = spillageX < 0 ? 0 : 0.2f;

        	var minY = spillageY < 0 ? -0.2f : 0;
        	var maxY = spillageY < 0 ? 0 : 0.2f;

            while(!Mathf.Approximately(spillageX, 0) || !Mathf.Approximately(spillageY, 0)) {
                //sensitivity is tied to speed -- but we want something to work nicely
                //affected by dpi, how sensitive the user has set thier camera controls, etc
                if (!Mathf.Approximately(spillageX, 0)) {
                    var deltaX = 0.01f * Time.deltaTime * sensitivityFudgeX * sensitivityX * cameraSpeedModifier;
                    if (zoomedIn) {
                        deltaX *= zoomedInCameraSpeedModifier;
                    }

                    spillageX = Mathf.Clamp(spillageX - Mathf.Sign(spillageX) * deltaX, minX, maxX);
                }

                if (!Mathf.Approximately(spillageY, 0)) {
                    var deltaY = 0.01f * Time.deltaTime * sensitivityFudgeY * sensitivityY * cameraSpeedModifier;
                    if (zoomedIn) {
                        deltaY *= zoomedInCameraSpeedModifier;
                    }
                    
                    spillageY = Mathf.Clamp(spillageY - Mathf.Sign(spillageY) * deltaY, minY, maxY);
                }

                pp.SetStretchFactors(spillageX, spillageY);

                yield return null;
            }

            unSpillCoInstance = null;
        }
#endregion
#region Designer Controls
        private void OnValidate()
        {
			if (camera == null) {
	            camera = GetComponentInChildren<Camera>();
			}

            if (controller.keys.Length == 0) {
                return;
            }

            Keyframe xKeyframe = controller.keys[0];
            x = xKeyframe.time;
            y = xKeyframe.value;

            fov = Mathf.Clamp (fov, minFoV, maxFoV);

            if (!Mathf.Approximately(camera.fieldOfView, fov)) {
                camera.fieldOfView = fov;
            }
        }

		public void ChangeFoV(float lerpRatio) {
			camera.fieldOfView = fov = Mathf.Lerp(minFoV, maxFoV, lerpRatio);
		}

        public void ChangeSensitivityX(float newSensitivityX)
        {
            sensitivityX = newSensitivityX;
        }

        public void ChangeSensitivityY(float newSensitivityY)
        {
            sensitivityY = newSensitivityY;
        }

        public void ChangeZoomedInCameraSpeedModifier(float newZoomedInSpeedModifier) {
            zoomedInCameraSpeedModifier = newZoomedInSpeedModifier;
        }

        public void SetInverted(bool value)
        {
            inverted = value;
        }

        public void SetCamera(bool value)
        {
            inverted = value;
        }

        private void OnRestrictionsChange( RestrictableFeature feature, bool isRestricted )
        {
            if( feature == RestrictableFeature.DragCamera ){

                CheckCameraRestriction( isRestricted );
            }
        }

        private void CheckCameraRestriction()
        {
            CheckCameraRestriction(RestrictionManager.Instance.IsFeatureRestricted( RestrictableFeature.DragCamera ));
        }

        private void CheckCameraRestriction( bool isRestricted )
        {
            if( isRestricted && canDragCamera )
            {
                canDragCamera = false;

                InputManager.Instance.OnDrag -= OnDragHandler;
                InputManager.Instance.OnPinch -= OnPinch;

            }
            else if( !isRestricted && !canDragCamera )
            {
                canDragCamera = true;

                if (isActiveAndEnabled)
                {
                    InputManager.Instance.OnDrag += OnDragHandler;
                    InputManager.Instance.OnPinch += OnPinch;
                }

            }
        }

#if UNITY_EDITOR // conditionals don't work on functions marked static...
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void SerializeInto(JSONObject obj)
        {
        }

        // with how little time we have, and particularly the Path being limited to the Application.dataPath
        // thus not editor only, the funcitonality can not be compiled away, the path is also not 'guaranteed'
        // to contain the scene data, so it will break at run time for designers who just want to tweak a scene..
        // so until we have confidence in this path existing ( probably a hardcoded git repo path ) we will just leave
        // this here as a nice utility to tweak the data from the actual map data rather than copying/pasting slew of numbers by hand
        //prefabs store min/max fov..
        //scene stores normalized point, with offset transforms to move the camera into place on the map..-
        //hard to put editor scripting on this, and it edits as intended now.. but if it edits something else it can destroy scenes..--
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void DeserializeFrom(string json, GameObject cameraParent) {
            var obj = new JSONObject(json, -2, false, false);
            print(obj.Print(false));

            Func<JSONObject, Vector3> getPosition = (JSONObject j) => new Vector3(j["m_LocalPosition"]["x"].f, j["m_LocalPosition"]["y"].f, j["m_LocalPosition"]["z"].f);
            Func<JSONObject, Quaternion> getRotation = (JSONObject j) => new Quaternion(j["m_LocalRotation"]["x"].f, j["m_LocalRotation"]["y"].f, j["m_LocalRotation"]["z"].f, j["m_LocalRotation"]["w"].f);
            Func<JSONObject, Vector3> getScale = (JSONObject j) => new Vector3(j["m_LocalScale"]["x"].f, j["m_LocalScale"]["y"].f, j["m_LocalScale"]["z"].f);
            
            //ignore z component for asset rotation conversions to unity care have y as up 
            Action<JSONObject, Transform> applyTransformData = (j, tx) => {
                tx.localRotation = Quaternion.identity;
                tx.localPosition = getPosition(j).WithZ(-getPosition(j).z);
                tx.localPosition = Quaternion.AngleAxis(90f, Vector3.right) * tx.localPosition;

                Quaternion rot = getRotation(j);
                float angle;
                Vector3 axis;
                rot.ToAngleAxis(out angle, out axis);

                axis = axis.WithZ(-axis.z);
                axis = Quaternion.AngleAxis(90, Vector3.right) * axis;

                tx.localRotation = Quaternion.AngleAxis(angle, axis);

                tx.localScale = getScale(j);
            };

            applyTransformData(obj["LeftEndRotation"]["Transform"], leftEndRotation);
            applyTransformData(obj["RightEndRotation"]["Transform"], rightEndRotation);
            applyTransformData(obj["BottomEndRotation"]["Transform"], bottomEndRotation);
            applyTransformData(obj["TopEndRotation"]["Transform"], topEndRotation);

            applyTransformData(obj["Center"]["Transform"], center);

            applyTransformData(obj["Parent"]["Transform"], transform);
        }
#endif //#if UNITY_EDITOR
#endregion
#region Debug Visuals
        private void OnDrawGizmos()
        {
            if (!enabled)
                return;
            
            // draw the 9 corners -
            var oldX = x;
            var oldY = y;

            var oldColor = Gizmos.color;

            Gizmos.color = Color.green;

#if UNITY_EDITOR
            var oldMatrix = Gizmos.matrix;
#endif

            var xyArrayX = new float[] {-1, 0, 1, 1, 1, 0,-1,-1};
            var xyArrayY = new float[] {-1,-1,-1, 0, 1, 1, 1, 0};

            var projectedNear = new List<Vector3>(xyArrayX.Length);
            var nearPlane = new List<Vector3>(xyArrayX.Length);

            var projectedFar = new List<Vector3>(xyArrayX.Length);
            var farPlane = new List<Vector3>(xyArrayX.Length);

			for (int i = 0; i < xyArrayX.Length; i++)
            {
				// we want to get the 9 rays from each not these offsets but as if you dragged it there
                x = xyArrayX[i];
                y = xyArrayY[i];

                Update(); // recalculate position

#if UNITY_EDITOR
                Gizmos.matrix = oldMatrix;
#endif
                Gizmos.color = Color.red;

                Gizmos.matrix = camera.transform.localToWorldMatrix;

                Gizmos.color = Color.green;

                var frontNear = camera.transform.position + camera.transform.forward * visualNearDist;
                var frontFar = camera.transform.position + camera.transform.forward * visualFarDist;
               

                var Hfar = visualFarDist;
                var Wfar = Hfar * Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad) * .5f;
                var Warfar = camera.aspect * Wfar;
                
                projectedFar.Add(frontFar + (x * camera.transform.right * Warfar) + y * camera.transform.up * (Wfar));


                var Hnear = visualNearDist;
                var Wnear = Hnear * Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad) * .5f;
                var Warnear = camera.aspect * Wnear;

                projectedNear.Add(frontNear + (x * camera.transform.right * Warnear) + y * camera.transform.up * (Wnear));

                farPlane.Add(frontFar);

                nearPlane.Add(frontNear);
            }

#if UNITY_EDITOR
            Gizmos.matrix = Matrix4x4.identity;
#endif

            Gizmos.color = Color.red;

            for(int i = 0; i < nearPlane.Count; i++) {
                var nextIndex = i == nearPlane.Count - 1 ? 0 : i + 1;

                Gizmos.color = Color.green;
                Gizmos.DrawLine(nearPlane[i], nearPlane[nextIndex]);
                Gizmos.DrawLine(farPlane[i], farPlane[nextIndex]);
                Gizmos.DrawLine(nearPlane[i], farPlane[i]);

                Gizmos.color = Color.red;
                Gizmos.DrawLine(projectedNear[i], projectedNear[nextIndex]);
                Gizmos.DrawLine(projectedFar[i], projectedFar[nextIndex]);
                Gizmos.DrawLine(projectedNear[i], projectedFar[i]);

            }

            x = oldX;
            y = oldY;
            Update();

#if UNITY_EDITOR
            Gizmos.matrix = oldMatrix;
#endif

            Gizmos.color = oldColor;
        }
#endregion
#region Messaging
        public void JumpToLocalPoint(Transform tx) {
            float xDirection = tx.localPosition.x > 0 ? rightEndRotation.localPosition.x : leftEndRotation.localPosition.x;
            float yDirection = tx.localPosition.y > 0 ? topEndRotation.localPosition.y : bottomEndRotation.localPosition.y;

            // our x and y are normalized between -1..1 with 0 meaning full center/zero, so they behave exactly the same sign wise
            // as our center is really .localPosition.x/y = 0, we want scale = fullTilt / refAxis.... 0-center = -localPosition.x / -xAxis...
            x = (tx.localPosition - center.localPosition).x / Mathf.Abs(xDirection - center.localPosition.x) ;
            y = (tx.localPosition - center.localPosition).y / Mathf.Abs(yDirection - center.localPosition.y) ;
        }

        public void Center() {
            x = 0;
            y = 0;

            Update();
        }

        private void OnSetXY(float x, float y) {
            this.x = x;
            this.y = y;

            Update();
        }

        /// <summary>
        /// Tries to look at a world position.
        /// 
        /// We aren't looking directly at a world position, we set x/y positions, that's all.
        /// The idea here is that you want to face towards the camera, that's all.
        /// </summary>
        public void TryLookAt(Vector3 worldPos) {
            var centerPlane = new Plane((center).transform.forward, center.transform.position);

            var perpDistance = centerPlane.GetDistanceToPoint(worldPos);

            var projectedPoint = worldPos - centerPlane.normal * perpDistance;

            // slides us back, this gets the project of the perpendicular plane to the world position from the canter.. inverses it to show us lookAt this object
            var projectedPointInCenterSpace = transform.InverseTransformPoint(projectedPoint);

            var normalisedX = Mathf.Lerp(-0.75f, 0.75f, (projectedPointInCenterSpace.x - (leftEndRotation.localPosition.x)) / (rightEndRotation.localPosition.x - leftEndRotation.localPosition.x) );
            var normalisedY = Mathf.Lerp(-0.75f, 0.75f, (projectedPointInCenterSpace.y - (bottomEndRotation.localPosition.y)) / (topEndRotation.localPosition.y - bottomEndRotation.localPosition.y) );

            OnSetXY(normalisedX, normalisedY);
        }

        private void OnJumpAndDolly(JumpAndDollyParams jumpDollyParams, float durationSecs) {
            cameraIsAutoMoving = true;

            StartCoroutine(OnJumpThenDollyCo(jumpDollyParams, durationSecs));
        }

        private IEnumerator OnJumpThenDollyCo(JumpAndDollyParams jumpDollyParams, float durationSecs) {
            // don't allow control while camera is doing this automatically
            DecrementEnabledFlag();

            transform.position -= transform.forward * jumpDollyParams.jumpBackDist;

            if (jumpDollyParams.doDolly) {
                var startPosition = transform.position;
                var endPosition = Vector3.zero;

                if (jumpDollyParams.originalCameraIsDollyTarget) {
                    var curPlane = new Plane(transform.forward, transform.position);
                    var distanceForward = curPlane.distance;
                    var distanceToTravel = distanceForward - originalCameraPlane.distance;
                    endPosition = transform.position + transform.forward * (distanceToTravel);
                } else {
                    endPosition = startPosition + transform.forward * jumpDollyParams.dollyDist;
                }

                
                yield return StartCoroutine(Utils.Tween(
                    durationSecs,
                    (float r) => {
                        float actualRatio = Mathf.SmoothStep(0, 1, r);

                        transform.position = Vector3.Lerp(startPosition, endPosition, actualRatio);
                    }));
            }

            IncrementEnabledFlag();

            Signals.Get<JumpAndDollyDoneSignal>().Dispatch();

            cameraIsAutoMoving = false;
        }
#endregion
    }
}
