/*
 * Defines one item sold in the in-game store: its price, quantity text, delivery prefab, unlock
 * level and purchase caps, optionally tied to a ToolData. The unlock and remaining-purchase checks
 * read saved progress through SaveDataBridge, so their results change as the player levels up and
 * buys.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "NewStoreItem", menuName = "OnigiriShop/Store Item")]
public class StoreItemData : ScriptableObject
{
    [Header("Item Identification")]
    public ToolData relatedToolData;

    [Header("Basic Info")]
    [Tooltip("ローカライズ用キー")]
    public string itemNameKey;
    public Sprite storeIcon;

    [Header("Gameplay Data")]
    public ObscuredInt price;
    [Tooltip("単位のLocalizeKey")]
    public string unitNameKey;
    [Tooltip("購入時の制限。0なら無制限")]
    public int purchaseLimit;

    [Header("Delivery")]
    [Tooltip("このアイテムを注文した際に配達されるObjectのPrefab")]
    public GameObject deliveryPrefab;

    [Tooltip("購入時のUIなどに表示する内容量")]
    public ObscuredInt quantity = 1;

    public ObscuredInt unlockShopLevel = 0;
    public ObscuredInt maxOrderAmount = 3;

    public bool HasPurchaseLimit => purchaseLimit > 0;
    /// <summary>
    /// Unlocked once the saved shop level reaches unlockShopLevel; the default of 0 unlocks the
    /// item at any shop level of 0 or more.
    /// </summary>
    public ObscuredBool IsUnlocked => (int)SaveDataBridge.ShopLv >= (int)unlockShopLevel;
    public ObscuredBool IsKeepCool
    {
        get
        {
            if (relatedToolData == null) return false;
            return relatedToolData.isKeepCool;
        }
    }

    public string Name => ResourceManager.Instance.localizeData.GetLocalizedText(itemNameKey);
    public string QuantityText
    {
        get
        {
            if (string.IsNullOrEmpty(unitNameKey))
            {
                return quantity.ToString();
            }
            // The localized unit text is used as a format string whose {0} receives the quantity.
            return string.Format(ResourceManager.Instance.localizeData.GetLocalizedText(unitNameKey), (int)quantity);
        }
    }

    public int MaxOrderAmount
    {
        get
        {
            // Without a limit the per-order cap is maxOrderAmount. With a limit of 5 and 3 already
            // bought, 2 remain and the cap is min(3, 2) = 2; it drops to 0 once the limit is used
            // up.
            if (!HasPurchaseLimit) return maxOrderAmount;
            // 今持っている個数を取得して、限界注文数を算出
            int currentAmount = (int)SaveDataBridge.GetPurchasedItemCount(this);
            int limitRemain = purchaseLimit - currentAmount;
            if (limitRemain <= 0)
            {
                return 0;
            }
            return Mathf.Min(maxOrderAmount, limitRemain);
        }
    }
}
