/*
 * Steps the required particle system by hand every frame with unscaled time, so it keeps animating
 * when Time.timeScale is slowed or zero.
 */
using UnityEngine;

namespace Source.Zenlevel.HOG.UI
{
	/// <summary>
	/// Particle system that can work with unscaled time deltas.
	/// </summary>
	[RequireComponent(typeof(ParticleSystem))]
	public class UnscaledTimeParticle : MonoBehaviour
	{
		private ParticleSystem particleSystem;

		private void Awake()
		{
			this.particleSystem = GetComponent<ParticleSystem>();
		}

		private void Update()
		{
            if (this.particleSystem.gameObject.activeInHierarchy)
            {
				this.particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
			}
		}

		public void Play()
		{
			this.gameObject.SetActive(false);
			this.gameObject.SetActive(true);
			// The third argument restarts the system before stepping one frame; Update passes
			// false to keep advancing it.
			this.particleSystem.Simulate(Time.unscaledDeltaTime, true, true);
		}
	}
}
