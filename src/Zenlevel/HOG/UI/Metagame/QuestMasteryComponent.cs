/*
 * Holds header and bonus text references. Its Start and Update methods have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
	public class QuestMasteryComponent : MonoBehaviour
	{
		[SerializeField]
		private Text header;
		[SerializeField]
		private Text bonus;

		private void Start()
		{
			
		}

		private void Update()
		{

		}
	}
}
