/*
 * Pairs an item's prefab with a prefab that shows it inside its container.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TrayReadyItem_", menuName = "OnigiriShop/Tray Ready Item")]
public class TrayReadyItemData : ScriptableObject
{
    public GameObject itemPrefab;
    public GameObject itemWithTrayPf; // 容器付きのアイテムを表示するためのプレハブ
}
