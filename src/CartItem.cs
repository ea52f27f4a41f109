/*
 * Shows one shopping-cart row for a StoreItem. The name and sprite are set on enable, while the
 * quantity and subtotal refresh every frame, but only while the PC monitor is active. Add, Remove
 * and RemoveAll pass straight through to the StoreItem.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class CartItem : MonoBehaviour
{
    [Header("Status")]
    public StoreItem storeItem;	// このオブジェクトが持つStoreItemデータ
    [Header("Settings")]
    [SerializeField] private Image itemImage;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private TextMeshProUGUI subTotalText;
    private void OnEnable()
    {
        nameText.SetText("");
        amountText.SetText("0");
        subTotalText.SetText("￥0");
        if (storeItem != null)
        {
            itemImage.sprite = storeItem.ItemSprite;
            nameText.SetTextAndFont(storeItem.storeItemData.Name);
        }
    }
    private void Update()
    {
        if (storeItem == null)
        { return; }
        if (!SingletonMonoBehaviour<PcMonitorUi>.Instance.isActive) { return; }
        amountText.SetText(storeItem.amount.ToString());
        // The subtotal is price times amount as ints with thousands separators: 1200 × 2 shows
        // ￥2,400.
        subTotalText.SetText("￥" + ((int)storeItem.storeItemData.price * (int)storeItem.amount).ToString("N0"));
    }
    public void SetStoreItem(StoreItem item)
    {
        storeItem = item;
    }
    public void Add()
    {
        storeItem.Add();
    }
    public void Remove()
    {
        storeItem.Remove();
    }
    public void RemoveAll()
    {
        storeItem.RemoveAll();
    }
}
