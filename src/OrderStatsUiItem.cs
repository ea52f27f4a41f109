/*
 * Fills one order-table row with an item name, set with its font, and a plain count text.
 */
using UnityEngine;

public class OrderStatsUiItem : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI itemNameText;
    [SerializeField]
    private TMPro.TextMeshProUGUI orderCountText;

    public void SetItem(string itemName, string orderCount)
    {
        itemNameText.SetTextAndFont(itemName);
        orderCountText.text = orderCount;
    }
}
