/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Zenlevel.HOG.UI
{
    public class ShopInventoryComponent : MonoBehaviour
    {
    }
}
