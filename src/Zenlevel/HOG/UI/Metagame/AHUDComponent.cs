/*
 * Declares an empty abstract base class for HUD behaviours.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using UnityEngine;


	public abstract class AHUDComponent : MonoBehaviour
	{
	}
}
