/*
 * Holds the item asset behind one inventory tile and displays its sprite and an "x N" quantity
 * label.
 */
using ScriptableObjects.Models;
using TMPro;
using UnityEngine;

public class ItemInInventoryComponent : MonoBehaviour
{
    public ItemSO Data { get; private set; }
    [SerializeField] private TextMeshProUGUI _text;
    private UnityEngine.UI.Image _image;

    public void InitilizeData(ItemSO data)
    {
        Data = data;

        // The image lookup and sprite assignment run only on the first call. Later calls update
        // Data but keep the sprite set first.
        if(_image == null)
        {
            _image = GetComponent<UnityEngine.UI.Image>();
            _image.sprite = data.SpriteInUI;
        }

    }
    public void SetAmountItems(int amount)
    {
        _text.text = string.Format("x {0}", amount);
    }
}
