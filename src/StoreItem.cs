/*
 * One product tile in the market. It shows the item's data, holds the count the player has put in
 * the cart, and hands every change to MarketPage, which owns the cart rows and the total.
 * CheckEnabled decides whether the tile can be used from the unlock state and the purchase limit,
 * and Add and Remove do nothing while the tile is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class StoreItem : MonoBehaviour
{
    [Header("Status")]
    public ObscuredInt amount;
    [Header("Settings")]
    public StoreItemData storeItemData;
    [SerializeField]
    Image itemImage = default;
    [SerializeField]
    TextMeshProUGUI nameText = default;
    [SerializeField]
    TextMeshProUGUI quantityText = default;
    [SerializeField]
    TextMeshProUGUI priceText = default;
    [SerializeField]
    TextMeshProUGUI amountText = default;
    [SerializeField]
    GameObject keepCoolObj = default;

    [SerializeField]
    GameObject enabledObj = default;
    [SerializeField]
    GameObject disabledObj = default;
    [SerializeField]
    TextMeshProUGUI disabledText = default;
    public Sprite ItemSprite
    {
        get
        {
            return itemImage.sprite;
        }
    }

    void OnEnable()
    {
        nameText.SetTextAndFont( storeItemData.Name );
        quantityText.SetTextAndFont( storeItemData.QuantityText );
        // N0 prints the price with group separators and no decimals, for example 1200 as 1,200 in
        // English cultures.
        priceText.text = "￥" + storeItemData.price.ToString("N0");
        keepCoolObj.SetActive( storeItemData.IsKeepCool );
        CheckEnabled();
    }

    void Update()
    {
        // Redrawn every frame, so changes made by MarketPage, such as the reset after a purchase,
        // show up on the tile.
        amountText.SetText( amount.ToString() );
    }

    public void CheckEnabled()
    {
        // The existing sprite stays when the data has no store icon.
        if ( storeItemData.storeIcon != null )
        {
            itemImage.sprite = storeItemData.storeIcon;
        }

        bool isSoldOut = false;
        if ( storeItemData.HasPurchaseLimit )
        {
            // The item is sold out once the saved purchase count reaches the limit; for example,
            // with a limit of 3, it is sold out after 3 have been bought.
            if ( SaveDataBridge.GetPurchasedItemCount( storeItemData ) >= storeItemData.purchaseLimit )
            {
                isSoldOut = true;
            }
        }
        bool isEnabled = storeItemData.IsUnlocked && isSoldOut == false;

        itemImage.color = ( isEnabled ) ? Color.white : Color.gray;
        enabledObj.SetActive( isEnabled );
        disabledObj.SetActive( !isEnabled );

        // When an item is both locked and sold out, the sold-out text is shown.
        if ( disabledObj.activeSelf )
        {
            if ( isSoldOut )
            {
                disabledText.SetLocalizedText( "store.sold_out" );
            }
            else
            {
                disabledText.SetTextAndFont( string.Format( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText( "store.unlock_item_lv" ), storeItemData.unlockShopLevel ) );
            }
        }
    }

    public void Add()
    {
        if ( !enabledObj.activeSelf )
        {
            return;
        }

        // The cart-full check counts units across all items, so even an item at 0 cannot be added
        // once the total reaches 20.
        if ( SingletonMonoBehaviour<PcMonitorUi>.Instance.marketPage.IsCartFull )
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cart_is_full") );
            return;
        }

        // At MaxOrderAmount the clamp leaves amount unchanged, but AddToCart still runs and only
        // refreshes the total.
        amount = Mathf.Clamp( amount + 1, 0, storeItemData.MaxOrderAmount );
        SingletonMonoBehaviour<PcMonitorUi>.Instance.marketPage.AddToCart( this );
    }

    public void Remove()
    {
        if ( !enabledObj.activeSelf )
        {
            return;
        }

        amount = Mathf.Clamp( amount - 1, 0, storeItemData.MaxOrderAmount );
        // RemoveFromCart drops the row only once amount has reached 0.
        SingletonMonoBehaviour<PcMonitorUi>.Instance.marketPage.RemoveFromCart( this );
    }

    /// <summary>
    /// Zeroes the count and then removes the row, and it has no enabled check, so it also runs on a
    /// disabled tile.
    /// </summary>
    public void RemoveAll()
    {
        amount = 0;
        SingletonMonoBehaviour<PcMonitorUi>.Instance.marketPage.RemoveFromCart( this );
    }
}
