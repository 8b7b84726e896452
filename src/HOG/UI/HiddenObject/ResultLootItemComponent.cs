/*
 * Holds the image and text of one loot entry in the results, exposing both serialized references
 * for reading and replacing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HOG.UI.HiddenObject {
  public class ResultLootItemComponent : MonoBehaviour {
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text text;

    public Image Image {
      get { return image; }
      set { this.image = value; }
    }

    public Text Text {
      get { return text; }
      set { this.text = value; }
    }
  }
}
