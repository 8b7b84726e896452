/*
 * Empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Zenlevel.HOG.UI.Energy
{
	public class EnergyItemComponent : MonoBehaviour
	{

	}
}
