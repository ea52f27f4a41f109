/*
 * Runs the in-game shop's cart. Store items report count changes through AddToCart and
 * RemoveFromCart, which keep a list of carted items alongside a parallel list of spawned cart
 * rows, and the basket total is rebuilt from price times amount after each change. A purchase
 * arrives as a game event, but only while the page is enabled. OnPurchase checks the monitor, the
 * total, the delivery state and the cash, then pays, queues one delivery item per unit, shows the
 * completion popup, empties the cart and starts the delivery.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine.EventSystems;

public class MarketPage : MonoBehaviour
{
    [Header("Status")]
    [SerializeField]
    ObscuredInt totalBasketPrice;
    /// <summary>
    /// Holds each StoreItem at most once. Entry i matches the row at index i of cartItemList, and
    /// RemoveFromCart relies on that.
    /// </summary>
    public List<StoreItem> inCartStoreItemList;
    /// <summary>
    /// Rows cloned from cartItemOrigin, kept in the same order as inCartStoreItemList.
    /// </summary>
    public List<GameObject> cartItemList;

    [Header("Settings")]
    [SerializeField]
    AudioClip purchaseSound;

    [SerializeField]
    CanvasGroup mainPageCanvasGroup = default;
    [SerializeField]
    GameObject orderCompletePopupObj = default;
    /// <summary>
    /// Template row that AddToCart clones under the same parent and then activates.
    /// </summary>
    [SerializeField]
    GameObject cartItemOrigin = default;
    [SerializeField]
    TextMeshProUGUI basketPriceText = default;
    public StoreItem[] storeItems;

    /// <summary>
    /// Cap on the sum of all amounts in the cart, not on the number of distinct items.
    /// </summary>
    const int MAX_CART_ITEM_AMOUNT = 20;

    /// <summary>
    /// Adds up the amounts across the cart; for example, 3 of one item and 17 of another give 20,
    /// which makes IsCartFull true.
    /// </summary>
    public int TotalCartItemAmount
    {
        get
        {
            int total = 0;
            foreach ( var item in inCartStoreItemList )
            {
                total += (int)item.amount;
            }
            return total;
        }
    }

    public bool IsCartFull
    {
        get
        {
            return TotalCartItemAmount >= MAX_CART_ITEM_AMOUNT;
        }
    }

    void Awake()
    {
        orderCompletePopupObj.SetActive( false );
    }

    /// <summary>
    /// Purchase events are only handled while the page is enabled. The price text is also redrawn
    /// here with the current localized format.
    /// </summary>
    void OnEnable()
    {
        GameEventCenter.OnMarketPurchaseStarted += OnPurchase;
        GameEventCenter.TriggerInteracted( "show_market_page" );
        UpdateBasketPrice();
    }

    void OnDisable()
    {
        GameEventCenter.OnMarketPurchaseStarted -= OnPurchase;
    }

    /// <summary>
    /// Each carted item's amount is zeroed before the lists are cleared, because the amount lives
    /// on the StoreItem and would otherwise survive the purchase; every row object is then
    /// destroyed.
    /// </summary>
    void ResetCart()
    {
        totalBasketPrice = 0;
        foreach ( var item in inCartStoreItemList ) 
        {
            item.amount = 0;
        }
        inCartStoreItemList.Clear();
        foreach ( var cartItemObj in cartItemList ) 
        {
            Destroy( cartItemObj );
        }
        cartItemList.Clear();
    }

    public void CheckEnabledAllStoreItem()
    {
        foreach( var item in storeItems )
        {
            item.CheckEnabled();
        }
    }

    /// <summary>
    /// Called by StoreItem.Add after it has raised the amount. An item already carted, matched by
    /// its data, only needs the total refreshed; a new item also gets a row.
    /// </summary>
    public void AddToCart( StoreItem storeItem )
    {
        // If the item is already in the cart
        foreach ( var item in inCartStoreItemList )
        {
            if ( item.storeItemData == storeItem.storeItemData )
            {
                UpdateBasketPrice();
                return;
            }
        }
        // If the item is not in the cart
        inCartStoreItemList.Add( storeItem );

        // Instantiated under the template's parent so the row joins the same list layout.
        var newCartItemObj= Instantiate( cartItemOrigin, cartItemOrigin.transform.parent );
        newCartItemObj.GetComponent<CartItem>().SetStoreItem(  storeItem );
        newCartItemObj.SetActive( true );
        cartItemList.Add( newCartItemObj );

        UpdateBasketPrice();
    }

    /// <summary>
    /// Called after StoreItem has lowered the amount. The row stays while any units remain, and is
    /// removed together with the row at the same index once the amount reaches zero.
    /// </summary>
    public void RemoveFromCart( StoreItem storeItem )
    {
        if ( storeItem.amount > 0 )
        {
            UpdateBasketPrice();
            return;
        }

        // When the item is not in the list, for example a zero-amount item that was never added,
        // nothing happens and the total is not refreshed.
        for ( int i=0; i< inCartStoreItemList.Count; i++ )
        {
            if ( inCartStoreItemList[i].storeItemData == storeItem.storeItemData )
            {
                inCartStoreItemList.RemoveAt( i );
                Destroy( cartItemList[i] );
                cartItemList.RemoveAt( i );
                UpdateBasketPrice();
                return;
            }
        }
    }

    /// <summary>
    /// For example, 2 of an item at 150 plus 1 at 300 gives 600. The "#,0" format adds the
    /// culture's group separator, so 12345 shows as 12,345 in English cultures.
    /// </summary>
    void UpdateBasketPrice()
    {
        totalBasketPrice = 0;
        foreach ( var item in inCartStoreItemList )
        {
            totalBasketPrice += item.storeItemData.price * item.amount;
        }
        basketPriceText.SetTextAndFont( string.Format( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText( "store.total_price" ), totalBasketPrice.ToString("#,0") ) );
    }

    /// <summary>
    /// Every check that fails returns before any cash is taken, and the last three of them show a
    /// message.
    /// </summary>
    public void OnPurchase()
    {
        // Purchase events are ignored unless the PC monitor is open.
        if ( !SingletonMonoBehaviour<PcMonitorUi>.Instance.isActive )
        {
            return;
        }

        // An empty cart, or one whose amounts are all zero, does nothing.
        if ( totalBasketPrice <= 0 )
        {
            return;
        }

        if ( SingletonMonoBehaviour<DeliveryManager>.Instance.isDeliveryActive )
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText( "msg.delivery_already_active" ) );
            return;
        }

        if ( SingletonMonoBehaviour<DeliveryManager>.Instance.IsDeliveryStillOutside )
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText( "msg.deliverybox_still_out" ) );
            return;
        }

        if ( SaveDataBridge.CurrentCash < totalBasketPrice )
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText( "store.not_enough_cash" ) );
            return;
        }

        // Pay
        SaveDataBridge.AddCash( -totalBasketPrice );
        // Stats
        SingletonMonoBehaviour<ActiveGameManager>.Instance.AddCashStats( -totalBasketPrice );

        // Send a package
        foreach ( var cartItemObj in cartItemList )
        {
            // Reads each row's StoreItem. Rows and cart entries are in the same order, so every
            // carted item is visited once.
            var cartItem = cartItemObj.GetComponent<CartItem>();
            var itemData = cartItem.storeItem.storeItemData;
            int amount = cartItem.storeItem.amount;
            // Add purchased item count
            if ( itemData.HasPurchaseLimit )
            {
                SaveDataBridge.AddPurchasedItemCount( itemData, amount );
            }
            // One delivery item and one purchase event per unit, so an amount of 3 queues three
            // items.
            for ( int i=0; i< cartItem.storeItem.amount; i++ )
            {
                // Add Item
                SingletonMonoBehaviour<DeliveryManager>.Instance.AddDeliveryItem(cartItem.storeItem.storeItemData);
                // Trigger game event
                GameEventCenter.TriggerPurchasedStoreItem( cartItem.storeItem.storeItemData );
            }
        }

        // Start delivery
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot( purchaseSound );
        // The popup opens before the cart is cleared. ResetCart sets every amount to zero, and the
        // following UpdateBasketPrice redraws the now-zero total.
        OpenOrderCompletePopUp();
        ResetCart();
        UpdateBasketPrice();
        // Called only after every unit has been added through AddDeliveryItem.
        SingletonMonoBehaviour<DeliveryManager>.Instance.StartDelivery();
        // Runs after the purchase counts were raised, so an item that has reached its limit now
        // shows as sold out.
        CheckEnabledAllStoreItem();
    }

    /// <summary>
    /// Blocks the main page's controls while the popup is up, and clears the selection so focus
    /// does not stay on a page button.
    /// </summary>
    void OpenOrderCompletePopUp()
    {
        orderCompletePopupObj.SetActive( true );
        mainPageCanvasGroup.interactable = false;
        EventSystem.current.SetSelectedGameObject( null );
    }

    /// <summary>
    /// Returns early when the popup is already hidden, so a repeated call changes neither
    /// interactivity nor selection.
    /// </summary>
    public void CloseOrderCompletePopUp()
    {
        if ( !orderCompletePopupObj.activeSelf )
        {
            return;
        }

        orderCompletePopupObj.SetActive( false );
        mainPageCanvasGroup.interactable = true;
        EventSystem.current.SetSelectedGameObject( null );
    }
}
