/*
 * Fills one ordered-item row with its icon and localized name. Rice-ball items also get an
 * optional ingredient icon and a nori marker. A null item hides the row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class KitchenOrderItemUi : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private Image itemIcon;
	[SerializeField] private TextMeshProUGUI itemNameText;
    [SerializeField] private GameObject hintRootObj;
    [SerializeField] private Image ingredientIcon;
    [SerializeField] private GameObject noriIconObj;
    public void SetData(OrderMenuItem menuItem)
    {
        // A null item hides the row's object and leaves the sprite and text as they were.
        if (menuItem == null)
        {
            gameObject.SetActive(false);
            return;
        }
        itemIcon.sprite = menuItem.icon;
        itemNameText.SetLocalizedText(menuItem.itemNameKey);
        // Ingredient and nori hints apply only to rice balls; other types hide the hint block.
        if (menuItem.itemType == OrderMenuItemType.Onigiri)
        {
            hintRootObj.SetActive(true);
            // A missing ingredient sprite hides only that icon; the rest of the hint block stays
            // visible.
            if (menuItem.ingredientIcon == null)
            {
                ingredientIcon.gameObject.SetActive(false);
            }
            else
            {
                ingredientIcon.gameObject.SetActive(true);
                ingredientIcon.sprite = menuItem.ingredientIcon;
            }
            noriIconObj.SetActive(menuItem.isNeedNori);
        }
        else
        {
            hintRootObj.SetActive(false);
        }
    }
}
