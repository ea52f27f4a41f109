/*
 * Fills one order row with a menu item's icon and its name, which is looked up through the item's
 * localization key.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// 単一の注文項目（トレイ、おにぎり、具材など）を表示するUI
// このスクリプトは、UI要素の参照を保持し、与えられたデータに基づいて表示を更新する
public class OrderItemUi : MonoBehaviour
{
    [SerializeField] private Image itemImage;             // 品目の画像表示用
    [SerializeField] private TextMeshProUGUI itemNameText;    // 品目名の表示用
    
    [SerializeField] private Image noriImage;               // 海苔の有無を表示する
    [SerializeField] private Image ingredientImage;         // 具材の有無を表示する

    // 外部から表示データを設定するためのメソッド
    public void SetData(OrderMenuItem item)
    {
        itemImage.sprite = item.icon;
        itemNameText.SetLocalizedText(item.itemNameKey);
    }
}
