/*
 * Editor-creatable item definition with an ID, a name, description text, and separate world and UI
 * sprites.
 */
using UnityEngine;

namespace ScriptableObjects.Models
{
    [CreateAssetMenu(fileName = "ItemData", menuName = "Items")]
    public class ItemSO : ScriptableObject
    {
    /// <summary>
    /// ItemDatabase looks items up by this value, and save files store it to find the item again.
    /// </summary>
    public string ID;
    public string Name;

        [TextArea]
        public string Content;

    public Sprite SpriteEntity;
    public Sprite SpriteInUI;
    }
}
