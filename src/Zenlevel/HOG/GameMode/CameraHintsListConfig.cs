/*
 * Maps hidden object ids to camera hint sprites. TryGetSprite scans the serialized list in order
 * and returns the first entry whose key matches and whose sprite is set, so a null entry lets a
 * later duplicate key win; otherwise it returns null and false.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    [CreateAssetMenu(fileName = "HiddenObjectList", menuName = "Configuration/Gameplay/CameraHintsListConfig")]
    public class CameraHintsListConfig : ScriptableObject
	{
		[SerializeField]
		private ReorderableListStringImage hiddenObjectSprite;

        public bool TryGetSprite( string id, out Sprite sprite )
        {
			// search for thumbnail in list
			foreach( var item in this.hiddenObjectSprite.Items )
			{
				if(item.Key == id && item.Value != null)
				{
					sprite = item.Value;
					return true;
				}
			}

            sprite = null;

            return false;
        }
	}
}
