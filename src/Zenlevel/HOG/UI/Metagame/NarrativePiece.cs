/*
 * Gives callers access to the Text of one instantiated narrative entry.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using UnityEngine;
	using UnityEngine.UI;

	public class NarrativePiece : MonoBehaviour
	{ 
		[SerializeField] private Text textBox;
		public Text TextBox { get { return textBox; } }
	}
}
