/*
 * Fills one unlock row with the item's icon, shown at its own aspect ratio, and its name. A
 * reference left unassigned is skipped.
 */
using UnityEngine;

public class UnlockUiItem : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image itemImage;

    [SerializeField]
    private TMPro.TextMeshProUGUI itemNameText;

    public void SetItem(StoreItemData itemData)
    {
        if (itemImage != null)
        {
            itemImage.sprite = itemData.storeIcon;
            itemImage.preserveAspect = true;
        }

        if (itemNameText != null)
        {
            itemNameText.SetTextAndFont(itemData.Name);
        }
    }
}
