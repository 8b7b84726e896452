/*
 * Shows a trust value as "current/total" text and a slider fill fraction; for example, 30 and 120
 * give "30/120" and 0.25.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using Loca;
	using UI;
	using UnityEngine;
    using UnityEngine.UI;

	public class CharacterTrustComponent : MonoBehaviour
	{
		[SerializeField] private Button infoButton;
		[SerializeField] private Text txtValue;
		[SerializeField] private Slider sliderPerc;

		public void SetValue(float currentTrust, float totalTrust)
		{
			// A total that is zero, negative or NaN leaves the display unchanged, which also
			// avoids dividing by zero.
			if (!(totalTrust > 0))
			{
				return;
			}
			txtValue.text = string.Format("{0}/{1}", currentTrust, totalTrust);
			sliderPerc.value = currentTrust/totalTrust;
		}
	}
}
