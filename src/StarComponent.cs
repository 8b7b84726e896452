/*
 * Holds the fill image and base image of one star; Awake falls back to this object's own Image for
 * either reference left unset in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarComponent : MonoBehaviour {

    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Image image;

    public Image FillImage
    {
        get { return fillImage; }
    }

    public Image Image
    {
        get { return image; }
    }

	void Awake () {
        if (fillImage == null)
        {
            fillImage = GetComponent<Image>();
        }

        if (image == null)
        {
            image = GetComponent<Image>();
        }
    }

    void Start()
    {
    }
}
