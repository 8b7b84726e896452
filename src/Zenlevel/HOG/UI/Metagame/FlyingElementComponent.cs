/*
 * Animates UI elements flying from an origin rect to a destination rect, in a mode chosen by the
 * VO's Lifetime. With a finite lifetime, Setup spawns a capped number of copies using
 * glowMaterial. Each copy runs staggered DOTween sequences, optionally with a random splash, and
 * the last copy's arrival ends the effect. With a lifetime of -1, the component steers itself
 * toward the destination in LateUpdate until it is close enough. Both paths end in Finish, which
 * can ping the destination before Cleanup reports back through the VO and destroys the object
 * along with its child copies.
 */
using System.Collections;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Component = UnityEngine.Component;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Zenlevel.HOG.UI.Metagame
{
    public class FlyingElementComponent : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Material glowMaterial;
        [SerializeField] private FlyingElementVO elementVO;
        private FlyingElementUIConfig config { get { return ConfigManager.Instance.UIConfig.FlyingElementConfig; } }
        /// <summary>
        /// Becomes true once tweens own the movement or the element has arrived. While it is false,
        /// LateUpdate steers elementToMove.
        /// </summary>
        bool isLerp;
        /// <summary>
        /// The main canvas depth, used to put computed centers and the arrival check on one plane.
        /// </summary>
        float canvasZ;
        Vector3 origPos, finalPos;
        RectTransform elementToMove;
        private Vector3 hiddenObjectOriginalPosition;

        public void Setup(FlyingElementVO vo)
        {
            gameObject.SetActive(true);
            canvasZ = UIManager.Instance.MainCanvas.transform.position.z;
            // A destination that could not be found falls back to the origin, as the panel's
            // currency animations do.
            if (vo.Destination == null)
            {
                vo.Destination = vo.Origin;
            }
            elementVO = vo;
            if (vo.Origin != null)
            {
                Vector3[] fourCornersArray = new Vector3[4];
                vo.Origin.GetWorldCorners(fourCornersArray);
                // Origin's world corners are reduced to their center at canvas depth, which
                // becomes the start point for every copy.
                origPos = Utils.GetUIElementWorldspaceCenter(fourCornersArray, canvasZ);
                transform.position = origPos;
            }
            if (vo.SpriteName != null)
            {
                SpriteProviderUtils.LoadSprite(image, vo.SpriteName);
            }
            else if (vo.Item != null)
            {
                SpriteProviderUtils.LoadSprite(image, Utils.GetSpriteName(vo.Item));
            }

            // A lifetime of 0 means use the configured duration. A lifetime of -1 selects steering
            // mode, where only elementToMove is set and LateUpdate moves this object.
            if (vo.Lifetime == 0)
            {
                vo.Lifetime = config.FlyingCurrencyAnimDuration;
            }
            if (vo.Lifetime != -1)
            {
                DoFlyingCurrency(vo);
            }
            else
            {
                elementToMove = transform as RectTransform;
            }
        }

        private void DoFlyingCurrency(FlyingElementVO vo)
        {
            // Set before any frame runs, so LateUpdate never steers in tween mode.
            isLerp = true;
            Vector3[] fourCornersArray = new Vector3[4];
            vo.Destination.GetWorldCorners(fourCornersArray);
            finalPos = Utils.GetUIElementWorldspaceCenter(fourCornersArray, canvasZ);
            var w = fourCornersArray[2].x - fourCornersArray[0].x ;
            // Using AmountDelta as its own minimum caps the count at FlyingCurrencyAmount. With a
            // cap of 10, an AmountDelta of 25 spawns 10 copies, 3 spawns 3, and zero or less
            // spawns none.
            int total = Mathf.Clamp(vo.AmountDelta, vo.AmountDelta, config.FlyingCurrencyAmount);
            for (int i = 0; i < total; i++)
            {
                Transform newImg = Instantiate(image.transform);
                SpriteProviderUtils.LoadSprite(newImg.GetComponent<Image>(), Utils.GetSpriteName(vo.Item));
                newImg.SetParent(transform, false);
                newImg.position = origPos;
                newImg.GetComponent<Image>().material = glowMaterial;
                newImg.gameObject.SetActive(true);
                StartCoroutine(AnimateElementRoutine(newImg, vo, i, i == total - 1, w));
            }
        }

        private IEnumerator AnimateElementRoutine(Transform newImg, FlyingElementVO vo, int i, bool isLast, float xSize)
        {
            Image sprite = newImg.GetComponent<Image>();
            // Copies start transparent and wait i spawn intervals of real time. With a 0.05 s
            // interval, the fourth copy appears after 0.15 s, even when Time.timeScale is 0.
            sprite.color = Color.clear;

            yield return new WaitForSecondsRealtime(config.FlyingCurrencySpawnInterval * i);

            ASingleton<HOGAudioManager>.Instance.PlayFlyingElementSound(vo, i);

            var seq = DOTween.Sequence();

            var move = DOTween.Sequence();

            // Movement and scaling run as two sequences. With a splash, the flight is appended
            // after it, and the scale pulse is delayed by the splash's duration so both start
            // together.
            if (vo.Splash)
            {
                Tween splash = AnimateSplash(newImg, vo);
                move.Append(splash);
                seq.SetDelay(splash.Duration());
            }

            move.Append(newImg.DOMove(finalPos, vo.Lifetime).SetEase(config.FlyingCurrencyEase));
            sprite.DOColor(Color.white, 0.1f);
            // Scales up to twice the current scale's magnitude over the first quarter of the
            // lifetime, then settles to 1. For a unit scale the peak is about 3.46.
            seq.Append(newImg.DOScale(newImg.localScale.magnitude * 2, vo.Lifetime * 0.25f))
                .Append(newImg.DOScale(1, vo.Lifetime * 0.75f));
            // Every copy has the same durations and only its start is staggered, so the last copy
            // arrives last and its completion ends the effect. Earlier copies just grow and fade
            // out.
            if (isLast)
            {
                move.OnComplete(() =>
                {
                    Utils.Ping(newImg as RectTransform);
                    Finish();
                });
            }
            else
            {
                move.OnComplete(() =>
                {
                    newImg.DOScale(2, config.PingDuration);
                    sprite.DOColor(Color.clear, config.PingDuration);
                });
            }
        }

        private Tween AnimateSplash(Transform newImg, FlyingElementVO vo)
        {
            Sequence seq = DOTween.Sequence();
            // Integer bounds give a whole-degree direction from 0 to 359, and with sine for x and
            // cosine for y, 0 points straight up. The distance falls between half and the full
            // splash radius.
            float dir = Random.Range(0, 360);
            float rad = Random.Range(config.FlyingCurrencySplashRadius / 2f, config.FlyingCurrencySplashRadius);
            float x = Mathf.Sin(Mathf.Deg2Rad * dir) * rad;
            float y = Mathf.Cos(Mathf.Deg2Rad * dir) * rad;
            seq.Append(newImg.DOScale(config.FlyingCurrencySplashScale, vo.Lifetime * 0.1f));
            // The drift to the offset point lasts twice the lifetime, with a punch scale of three
            // lifetimes joined to it. A pause of one lifetime follows.
            seq.Append(newImg.DOMove(new Vector3(newImg.position.x + x, newImg.position.y + y, newImg.position.z), vo.Lifetime * 2).SetEase(config.FlyingCurrencySplashEase));
            seq.Join(newImg.DOPunchScale(new Vector3(1.5f,1.5f,0), vo.Lifetime * 3, 5, 1).SetEase(config.FlyingCurrencySplashEase));
            seq.AppendInterval(vo.Lifetime);
            return seq;
        }

        void LateUpdate()
        {
            if (!isLerp)
            {
                // Steps toward the destination's current position at a fixed unscaled speed, so a
                // moving destination is followed.
                elementToMove.position += (elementVO.Destination.position - elementToMove.transform.position).normalized * Time.unscaledDeltaTime * config.FlyingElementSpeed;
                CheckPositionForDestruction();
            }
        }

        private void CheckPositionForDestruction()
        {
            // Both positions get the canvas depth as z, so arrival means a squared x/y distance
            // below 0.5, about 0.71 units.
            if ((Utils.WithZ(elementVO.Destination.position, canvasZ) - Utils.WithZ(elementToMove.transform.position, canvasZ)).sqrMagnitude < 0.5f)
            {
                // Stops LateUpdate from moving or calling Finish again while a ping is still
                // running.
                isLerp = true;
                Finish();
            }
        }

        private void Finish()
        {
            // Hides only the template image. The copies remain until Cleanup destroys this object
            // together with them.
            image.gameObject.SetActive(false);
            if (elementVO.PingWhenFinished)
            {
                Utils.Ping(elementVO.Destination).OnComplete(Cleanup);
            }
            else
            {
                Cleanup();
            }
        }

        private void Cleanup()
        {
            if (elementVO.ElementFinishedAnimating != null)
                elementVO.ElementFinishedAnimating(elementVO);
            Destroy(gameObject);
        }
    }
}
