/*
 * Defines one menu item a customer can order: its display data, price, type-specific onigiri, side
 * or drink kind, and the shop level that unlocks it. The name is looked up through the localize
 * data on each read, so it follows the current language.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "NewOrderMenuItem", menuName = "OnigiriShop/Order Menu Item")]
public class OrderMenuItem : ScriptableObject
{
    [Header("Basic Info")]
    public string itemNameKey;
    [Multiline]
    public string packLabelName;
    public Sprite icon;
    public ObscuredInt price;
    public OrderMenuItemType itemType;
    public string steamAchievementKey;

    [Header("Onigiri Info")]
    public OnigiriType onigiriType; // 具材の種類
    public bool isNeedNori; // 海苔の必要性
    public Sprite ingredientIcon; // 具材なしおにぎりのアイコン

    [Header("Side Dish Info")]
    public SideType sideType; // サイドの種類

    [Header("Drink Info")]
    public DrinkType drinkType; // ドリンクの種類

    [Header("Game Progress")]
    public ObscuredInt unlockShopLevel = 1; // 解放する店のレベル
    public Color labelColor = Color.white;
    public int needAmount = 1; // このアイテムの宣言に必要な個数

    /// <summary>
    /// True only for Onigiri-type items whose onigiriType is neither Gomashio nor YakiOnigiri;
    /// every other item type returns false whatever its onigiriType holds.
    /// </summary>
    public bool IsNormalOnigiriModel()
    {
        if (itemType != OrderMenuItemType.Onigiri) return false;
        if (onigiriType == OnigiriType.Gomashio) return false;
        if (onigiriType == OnigiriType.YakiOnigiri) return false;
        return true;
    }


    public string LocalizedName
    {
        get
        {
            return ResourceManager.Instance.localizeData.GetLocalizedText(itemNameKey);
        }
    }
}
