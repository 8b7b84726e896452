/*
 * Serializable list entry that pairs a chapter item id with two gradient colors. The Chapter
 * property turns the id into a Chapter item from the model's item database the first time it is
 * read, and later reads reuse that item.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Config
{
    [System.Serializable]
    public class ChapterListEntry : AReorderableListEntry {

        [SerializeField]
        [ForeignKey(typeof(Inventory.Items.Chapter))]
        private int chapter;
        /// <summary>
        /// Not serialized, so it starts null after loading. While it is null, every read of Chapter
        /// repeats the database lookup, and each failed lookup logs the error again.
        /// </summary>
        private Inventory.Items.Chapter chapterItem;

        [SerializeField]
        private Color gradientColor1;

        [SerializeField]
        private Color gradientColor2;
        
        public ParticleSystem.MinMaxGradient ChapterGradient
        {
            // Builds a new two-color MinMaxGradient on each read, picking between the two
            // serialized colors.
            get { return new ParticleSystem.MinMaxGradient(gradientColor1, gradientColor2); }
        }
        #region properties
        public int ChapterId
        {
            get { return chapter; }
        }

        public Inventory.Items.Chapter Chapter
        {
            get
            {
                if (chapterItem == null)
                {
                    if (!Model.ModelManager.Instance.ItemDatabase.TryGetItemById(chapter, out chapterItem))
                    {
                        Zenlevel.Logging.HogLog.LogError("Invalid item assigned to chapter in chapters configuration!", Logging.LogChannel.Gameplay);
                    }
                }

                return chapterItem;
            }
        }
        #endregion properties
    }
}
