/*
 * Asset holding tuning values for UI elements that fly across the screen: currency flight timing,
 * easing, count and spawn interval, a ping duration and factor, splash radius, easing and scale,
 * element speed and hidden-object pick duration. Values are set in the inspector and exposed
 * through read-only getters; nothing in this type uses them itself.
 */
using DG.Tweening;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	[CreateAssetMenu(fileName = "FlyingUIElementConfig", menuName = "Configuration/UI/Flying Elements Configuration")]
	public class FlyingElementUIConfig : ScriptableObject
	{
		/// <summary>
		/// These defaults apply only to newly created assets; an existing asset keeps its
		/// serialized values.
		/// </summary>
		[SerializeField]
		private float flyingCurrencyAnimDuration = 1.0f;

		[SerializeField]
		private float pingDuration = 0.5f;

		[SerializeField]
		private float pingFactor = 1.5f;

		[SerializeField]
		private float flyingElementSpeed = 2f;

		[SerializeField]
		private float hiddenObjectPickDuration = 1.0f;

		[SerializeField]
		private float flyingCurrencySpawnInterval = 0.1f;

		/// <summary>
		/// DOTween Ease values, so any easing DOTween offers can be chosen in the inspector.
		/// </summary>
		[SerializeField]
		private Ease flyingCurrencyEase = Ease.OutQuad;

		[SerializeField]
		private Ease flyingCurrencySplashEase = Ease.OutExpo;

		/// <summary>
		/// Stored as an int, unlike the float durations and sizes around it.
		/// </summary>
		[SerializeField]
		private int flyingCurrencyAmount = 10;

		[SerializeField]
		private float flyingCurrencySplashRadius = 100;

		[SerializeField]
		private float flyingCurrencySplashScale = 3.0f;

		public float FlyingCurrencyAnimDuration
		{
			get {
				return flyingCurrencyAnimDuration;
			}
		}

		public float PingDuration
		{
			get {
				return pingDuration;
			}
		}

		public float PingFactor
		{
			get {
				return pingFactor;
			}
		}

		public float FlyingElementSpeed
		{
			get {
				return flyingElementSpeed;
			}
		}

		public float FlyingCurrencySpawnInterval
		{
			get {
				return flyingCurrencySpawnInterval;
			}
		}

		public Ease FlyingCurrencyEase
		{
			get {
				return flyingCurrencyEase;
			}
		}

		public int FlyingCurrencyAmount
		{
			get {
				return flyingCurrencyAmount;
			}
		}

		public float HiddenObjectPickDuration
		{
			get
			{
				return hiddenObjectPickDuration;
			}
		}

		public float FlyingCurrencySplashRadius
		{
			get
			{
				return flyingCurrencySplashRadius;
			}
		}

		public Ease FlyingCurrencySplashEase
		{
			get
			{
				return flyingCurrencySplashEase;
			}
		}

		public float FlyingCurrencySplashScale
		{
			get
			{
				return flyingCurrencySplashScale;
			}
		}
	}

}
