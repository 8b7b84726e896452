/*
 * Animates a hanging lamp in UI space. Each frame a LineRenderer is drawn through a chain of rope
 * RectTransforms, the rope parts ease back toward their rest heights, and the glow and light shaft
 * flicker at random intervals. SetLights switches between the on and off bulb and enlarges the
 * glow for the current lamp. Awake records the rest heights and the first flicker delay, so rope
 * parts moved by other code drift back to where they started.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LampRopeComponent : MonoBehaviour
{
    [FormerlySerializedAs("renderer")]
    [SerializeField]
    private LineRenderer lineRenderer;

    [SerializeField]
    private List<RectTransform> ropeParts;

    [SerializeField]
    private GameObject offBulb;

    [SerializeField]
    private GameObject onBulb;

    [SerializeField] private Image lampGlow;
    [SerializeField] private Image lampShaft;

    [SerializeField] private float focusAnimationTime = 2f;
    [SerializeField] private float alphaReductionOnFlicker = 0.35f;
    [SerializeField] private Vector2 minMaxFlickerInterval = new Vector2(10, 30);
    [SerializeField] private AnimationCurve flickerCurve;
    [SerializeField] private float flickerDuration = 2f;

    private float nextFlickerIn;
    private bool isFlickering;
    
    private float[] ropePartYs;

    private void Awake()
    {
        // ropeParts must not be empty, because LateUpdate reads ropeParts[0].
        ropePartYs = new float[ropeParts.Count];
        for (int i = 0; i < ropePartYs.Length; i++)
        {
            ropePartYs[i] = ropeParts[i].localPosition.y;
        }

        nextFlickerIn = UnityEngine.Random.Range(minMaxFlickerInterval.x, minMaxFlickerInterval.y);
    }

    public void SetLights(bool isOn, bool isCurrent)
    {
        onBulb.SetActive(isOn);
        offBulb.SetActive(!isOn);

        lampGlow.gameObject.SetActive(isOn);
        lampShaft.gameObject.SetActive(isOn && isCurrent);
        // The current lamp gets a glow twice as large, 200 against 100.
        lampGlow.transform.localScale = isCurrent ? new Vector3(200f , 200f , 200f) : new Vector3(100f, 100f, 100f);
    }
    
    private void LateUpdate()
    {
        if (ropeParts.Count + 1 != lineRenderer.positionCount)
        {
            lineRenderer.positionCount = ropeParts.Count + 1;
        }

        // Point 0 is an anchor 100 units above the first rope part, so the line always has one
        // more point than there are parts.
        lineRenderer.SetPosition(0, new Vector2(ropeParts[0].position.x, ropeParts[0].position.y+100));
        for (int i = 1; i <= ropeParts.Count; i++)
        {
            lineRenderer.SetPosition(i, ropeParts[i-1].position);
        }

        nextFlickerIn -= Time.deltaTime;

        if (nextFlickerIn <= 0 && !isFlickering)
        {
            Flicker();
        }

        for (int i = 0; i < ropePartYs.Length; i++)
        {
            // A Lerp by Time.deltaTime closes that fraction of the gap each frame: at 0.02 s per
            // frame, a part 50 units off moves 1 unit.
            ropeParts[i].localPosition = Vector3.Lerp(ropeParts[i].localPosition, new Vector3(ropeParts[i].localPosition.x, ropePartYs[i], ropeParts[i].localPosition.z), Time.deltaTime);
        }
    }

    private void Flicker()
    {
        isFlickering = true;
        Flicker(lampGlow);
        Flicker(lampShaft);
    }

    private void Flicker(Image lampGlow)
    {
        var color = lampGlow.color;
        var revertColor = lampGlow.color;
        // The alpha drops at once by alphaReductionOnFlicker and then tweens back to the saved
        // colour along flickerCurve.
        color.a -= alphaReductionOnFlicker;
        lampGlow.color = color;

        // Both the glow tween and the shaft tween run this callback, so the one that completes
        // last sets the delay that counts.
        lampGlow.DOColor(revertColor, flickerDuration).SetEase(flickerCurve).OnComplete(()=> {
            isFlickering = false;
            nextFlickerIn = UnityEngine.Random.Range(minMaxFlickerInterval.x, minMaxFlickerInterval.y);
        });
    }
}
