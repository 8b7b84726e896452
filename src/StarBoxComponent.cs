/*
 * Rebuilds a row of stars under a layout group to show a fractional mastery level, optionally
 * animating the fill from a starting level with a DOTween sequence. Existing children are
 * destroyed and one star is instantiated per slot. Stars below the whole part of the level are
 * filled, the star at the whole part is filled partly, and the rest stay empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class StarBoxComponent : MonoBehaviour
{
    [SerializeField]
    private StarComponent starPrefab;
    [SerializeField]
    private LayoutGroup starBox;

    public Action CompleteAnimation;

	[SerializeField]
	float starFillDuration = 1f;

    public void SetMasteryLevel(float level, int stars, float start = 0, bool animate = false)
    {
        // seq stays null unless animate is true, and every Append below is guarded by animate, so
        // it is only touched once it has been created.
        Sequence seq = null;
        if (animate)
        {
            seq = DOTween.Sequence();
        }

        foreach (Transform child in starBox.transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < stars; i++)
        {
            StarComponent star = Instantiate(starPrefab);

            star.transform.SetParent(starBox.transform, false);
            star.FillImage.fillAmount = 0;
            if (i < Mathf.FloorToInt(level))
            {
                if (start <= i && animate)
                {
					seq.Append(star.FillImage.DOFillAmount(1, starFillDuration));
                    seq.Append(star.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), starFillDuration / 2f, 10, 1));
                }
                else
                {
                    star.FillImage.fillAmount = 1;
                }
            }
            else if (i == Mathf.FloorToInt(level))
            {
                // Example with level 2.5, stars 3, start 1 and animate on: star 0 is filled at
                // once, star 1 tweens to full and then punches, and star 2 (index equals floor
                // 2.5) starts at 0 and tweens to 0.5.
                float fillSum = (level - (int)level) * 100;
                float startSum = start >= i ? (start - (int)start) * 100 : 0;
                star.FillImage.fillAmount = startSum / 100;
                if (start < i + 1 && animate)
                {
					seq.Append(star.FillImage.DOFillAmount(fillSum / 100, starFillDuration));
                }
                else
                {
                    star.FillImage.fillAmount = fillSum / 100;
                }
            }
        }

        if (animate)
        {
            // CompleteAnimation is raised only here, after every queued fill, so the non-animated
            // path never raises it.
            seq.AppendCallback(() =>
            {
                if (CompleteAnimation != null)
                {
                    CompleteAnimation();
                }
            });
            seq.Play();
        }
    }
}
