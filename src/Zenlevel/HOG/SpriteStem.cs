/*
 * Keeps the attached Image invisible from Awake until ProcessAsset receives a sprite, then assigns
 * it and restores the color the Image had in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Zenlevel.HOG {
    [RequireComponent(typeof(Image))]
    public class SpriteStem : AAssetStem<Sprite>
    {
        private Image img;
        private Color imgColor;

        private void Awake()
		{
			this.img = this.GetComponent<Image>();
			this.imgColor = this.img.color;
			this.img.color = new Color(1, 1, 1, 0);
		}

        protected override void ProcessAsset(Sprite asset)
        {
			this.img.sprite = asset;

			this.img.color = this.imgColor;
        }
    }
}
