/*
 * Exposes the serialized loot image as a read-only property.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootComponent : MonoBehaviour 
{
    [SerializeField]
    private Image image;

    public Image Image
    {
        get { return image; }
    }
}
