using System.Collections;

using UnityEngine;

using DG.Tweening;

using Zenlevel.Logging;

using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.GameMode
{
	public class HiddenObject : MonoBehaviour
	{
		[SerializeField]
		private string id;

		[SerializeField]
		private ObjectFamilyType objectFamilyType;

		[SerializeField]
		private HiddenObjectDifficulty objectDifficulty = HiddenObjectDifficulty.Easy;

		[SerializeField]
		private bool blacklisted;

		private BoxCollider boxCollider;

		private MeshCollider meshCollider;

		private bool isInitialized = false;

		private static Shader customShader;

		public string Id
		{
			get
			{
				// Falls back to the game object name when no id is set in the inspector.
				return string.IsNullOrEmpty(id) ? gameObject.name : id;
			}

			set
			{
				id = value;
			}
		}

		private Vector3 originalScale;

		// CONTRACT => HOGObj.[Location].[Order]
		public string LocaId
		{
			get { return "hobj." + id; }
		}

		public HiddenObjectDifficulty ObjectDifficulty
		{
			get { return objectDifficulty; }
			set { objectDifficulty = value; }
		}

		public ObjectFamilyType ObjectFamilyType
		{
			get { return objectFamilyType; }
		}

		public bool Blacklisted
		{
			get { return blacklisted; }
		}

		private void Awake()
		{
			// Captured before any scaling so ResetPrivate can undo the 1.75x scale applied by
			// Found.
			originalScale = transform.localScale;
		}

		/// <summary>
		/// Polls and initializes variables, since only some scenes may use the hidden object (off scene preview)
		/// </summary>
		private void Initialize()
		{
			if (!isInitialized)
			{
				// Forces the object active so that reusing it through Activate works even if the
				// scene left it disabled.
				if (!this.gameObject.activeInHierarchy)
				{
					HogLog.LogWarning(string.Format("HiddenObject with id {0}, go name {1} is not active in hierarchy! Activating.", id, gameObject.name), LogChannel.Gameplay);
					this.gameObject.SetActive(true);
				}

				boxCollider = GetComponent<BoxCollider>();
				meshCollider = GetComponent<MeshCollider>();

				// Turns on Mesh Collider and deactivates box Collider
				SwapCollisionMode(true);

				// If no Id is set, use the game object name
				if (string.IsNullOrEmpty(id))
				{
					id = gameObject.name;
				}

				// Just in case the difficulties were not set!
				if (this.objectDifficulty == HiddenObjectDifficulty.None)
				{
					objectDifficulty = HiddenObjectDifficulty.Easy;
				}

				isInitialized = true;
			}
		}

		/// <summary>
		/// true turns the mesh collider on and the box collider off; false does the opposite.
		/// </summary>
		private void SwapCollisionMode(bool deactivated)
		{
			if (meshCollider != null)
			{
				meshCollider.enabled = deactivated;
			}

			if (boxCollider == null)
			{
				HogLog.LogError(string.Format("Hidden Object {0} has no box collider!", Id), -1);
			}
			else
			{
				boxCollider.enabled = !deactivated;
			}
		}

		/// <summary>
		/// Toggles the game object state, instead of destroying the object, hinting present to other hidden objects.
		/// </summary>
		public void SetObjectPresent(bool isPresent)
		{
			gameObject.SetActive(isPresent);
		}

		/// <summary>
		/// Puts this object as the present on the HOG scene, activating it, making it interactable, for example.
		/// </summary>
		public void Activate()
		{
			// Initialize enables the mesh collider, so the final swap is what leaves the box
			// collider on for picking.
			Initialize();
			ResetPrivate();
			SwapCollisionMode(false);
		}

		/// <summary>
		/// Resets all private variables
		/// </summary>
		public void ResetPrivate()
		{
			SwapCollisionMode(false);
			transform.localScale = originalScale;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Triggers the animation and associated sound for when a hidden object has be successfully found.  The object is initially put into a special
		/// render queue management system and animated. Upon completion of the animation it is disabled.
		/// </summary>
		/// <param name="playAnimation">Flag to set if we must turn off the object without the animation.
		/// This is used to fake objects.</param>
		public void Found(bool playAnimation = true)
		{
			// Turns the box collider off first, so the object can't be tapped again while it
			// animates.
			SwapCollisionMode(true);

			if (!playAnimation)
			{
				gameObject.SetActive(false);
				return;
			}

			RectTransform list = null;
			Vector3[] positionArray = new Vector3[4];
			HiddenObjectListEntry entry = null;
			if (ModelManager.Instance.UIElementRegistry.TryGetRectTransform("HiddenObjectList", out list))
			{
				// If several entries share this Id, the last one wins.
				for (int i = 0; i < list.childCount; i++)
				{
					RectTransform t = list.GetChild(i).GetComponent<RectTransform>();
					HiddenObjectListEntry cachedEntry = t.GetComponent<HiddenObjectListEntry>();
					if (cachedEntry != null && cachedEntry.OldHiddenObject != null && cachedEntry.OldHiddenObject.Id == Id)
					{
						entry = cachedEntry;
						t.GetWorldCorners(positionArray);
					}
				}
			}

			float duration = ConfigManager.Instance.UIConfig.FlyingElementConfig.HiddenObjectPickDuration;

			// Cached once in a static field and shared by all hidden objects.
			if (customShader == null)
			{
				customShader = Shader.Find("Unlit/Blend-PMA-NoZ");
			}

			if (customShader != null)
			{
				Renderer[] renderers = this.GetComponentsInChildren<Renderer>();

				for (int i = 0; i < renderers.Length; i++)
				{
					// Accessing .material gives each renderer its own material instance. Queue
					// 5000 draws it after the rest of the scene.
					renderers[i].material.shader = customShader;
					renderers[i].material.renderQueue = 5000;
					// The fade starts halfway through and runs for the full duration, so a 0.4 s
					// pick ends its fade at 0.6 s.
					StartCoroutine(Fade(renderers[i].material, duration / 2, duration));
				}
			}

			Sequence s = DOTween.Sequence();
			// The scale runs over duration and the rise over 1.5 × duration. The label flip starts
			// at duration and lasts duration / 2, so everything ends at 1.5 × duration, when the
			// callback below deactivates the object.
			s.Append(transform.DOScale(new Vector3(1.75f, 1.75f, 1.75f), duration)
								.SetEase(Ease.OutBack));
			s.Join(transform.DOMoveY(transform.position.y + 0.5f, duration * 1.5f)
							   .SetEase(Ease.InQuad));

			if (entry != null)
			{
				s.Join(entry.NameLabel.transform.DORotate(new Vector3(90f, 0f, 0f), duration / 2, RotateMode.Fast)
												.SetDelay(duration).OnComplete(() =>
												{
													entry.UpdateUI();
													entry.NameLabel.transform.DORotate(new Vector3(0f, 0f, 0f), duration / 2, RotateMode.Fast);
												}));
			}

			s.AppendCallback(() =>
			{
				gameObject.SetActive(false);
				Signals.Get<SessionAnimationUnregisterSignal>().Dispatch(id);
			});

			// Registered when the animation starts; the sequence's last callback unregisters it
			// with the same id.
			Signals.Get<SessionAnimationRegisterSignal>().Dispatch(id);
		}

		/// <summary>
		/// Fades out a hidden object from the scene.
		/// </summary>
		/// <param name="material">Material containing the shader.</param>
		/// <param name="delay">Amount of delay to take place before starting fade</param>
		/// <param name="duration">Time taken to fade out of the fading.</param>
		private IEnumerator Fade(Material material, float delay, float duration)
		{
			yield return new WaitForSecondsRealtime(delay);

			// Alpha drops by 1/duration per second, so starting from 1 it reaches 0 after duration
			// seconds. It is paced by Time.deltaTime even though the delay before it uses real
			// time.
			float step = 1.0f / duration;

			if (material.HasProperty("_Alpha"))
			{
				float alpha = material.GetFloat("_Alpha");
				while (alpha > 0.0f)
				{
					alpha -= step * Time.deltaTime;
					material.SetFloat("_Alpha", alpha);
					yield return null;
				}
			}
		}

		public string GetJson()
		{
			return JsonUtility.ToJson(this);
		}

		private void OnDrawGizmosSelected()
		{
			Renderer render = GetComponent<Renderer>();

			if (render == null)
			{
				return;
			}

			Vector3 center = render.bounds.center;
			float radius = render.bounds.extents.magnitude;

			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(center, radius);
		}
	}
}
