/*
 * Holds soy sauce in a pot that is refilled from a held bottle and used to turn a held onigiri
 * into a grilled one. Interact handles the two held-item cases independently and clamps every
 * change through AddAmount. The surface object is shown only while the pot is not empty. The
 * amount is saved and restored through SavableObject.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SoySaucePot : InteractableBase
{
    [field: Header("Status")]
    public ObscuredInt amount;

    [Header("Settings")]
    [SerializeField]
    private GameObject surfaceObj;

    [SerializeField]
    private AudioClip pourSound;

    private SavableObject savableObject;
    private ItemStatus itemStatus;
    /// <summary>
    /// Cached on first use by MaxAmount, which reads the capacity from this tool's data.
    /// </summary>
    private ToolItemBase toolItemBase;

    public bool IsEmpty
    {
        get { return amount <= 0; }
    }
    public bool IsFull
    {
        get { return amount >= MaxAmount; }
    }
    public int MaxAmount
    {
        get
        {
            if (toolItemBase == null)
            {
                toolItemBase = GetComponent<ToolItemBase>();
            }
            return toolItemBase.ToolData.maxAmount;
        }
    }
    /// <summary>
    ///     満量までの残りの量.
    /// </summary>
    public int RemainingAmountToMax
    {
        get { return MaxAmount - amount; }
    }

    private void Awake()
    {
        savableObject = GetComponent<SavableObject>();
        itemStatus = GetComponent<ItemStatus>();
        // Amount is not reset here, so the pot starts with its serialized value; this call only
        // syncs the surface.
        UpdateVisuals();
    }

    private void OnEnable()
    {
        savableObject.OnApplyState += ApplyState;
        savableObject.OnGetState += SetAmountToSavable;
    }

    private void OnDisable()
    {
        if (savableObject != null)
        {
            savableObject.OnApplyState -= ApplyState;
            savableObject.OnGetState -= SetAmountToSavable;
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     指差し時の処理.
    /// </summary>
    /// <param name="grabbedItem">プレイヤが手に持ってるアイテム情報.</param>
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        // 表示の基本設定を初期化.
        base.OnPointed(grabbedItem);
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        itemStatus.Param1 = amount.ToString("N0");

        if (grabbedItem == null)
        {
            return;
        }
        // ポットを指差し状態で、醤油差しを持ってる場合の表示
        if (grabbedItem.TryGetComponent<SoySauceBottle>(out SoySauceBottle sauceBottle) && !sauceBottle.IsEmpty)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.pour";
        }
        // ポットを指差し状態で、おにぎりを持ってる場合の表示
        if (grabbedItem.TryGetComponent<BaseOnigiri>(out BaseOnigiri baseOnigiri) && !baseOnigiri.IsCookInProgress)
        {
            // Checked after the bottle case, so if an item had both components the onigiri prompt
            // would win.
            itemStatus.InteractKeyIfItemGrabbed = "guide.add_soysauce";
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     インタラクト時の処理.
    /// </summary>
    /// <param name="grabbedItem">プレイヤが手に持ってるアイテム情報.</param>
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem == null)
        {
            return;
        }
        // 一つめのオブジェクトがアイテムの場合.
        if (grabbedItem.TryGetComponent<SoySauceBottle>(out SoySauceBottle sauceBottle) && !sauceBottle.IsEmpty)
        {
            // Unlike the bottle, the pot refuses a pour when it is already full and shows a
            // message.
            if (IsFull)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"));
                return;
            }

            // Pot at 8 of 10 and bottle at 5 give moveAmount 2, so the pot fills and the bottle
            // keeps 3.
            int moveAmount = Mathf.Min(RemainingAmountToMax, sauceBottle.amount);
            AddAmount(moveAmount);
            sauceBottle.AddAmount(-moveAmount);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(pourSound);
            OnPointed(grabbedItem);
        }
        // Separate if rather than else, so when both components are present it runs after the
        // bottle case as well.
        if (grabbedItem.TryGetComponent<BaseOnigiri>(out BaseOnigiri baseOnigiri) && !baseOnigiri.IsCookInProgress)
        {
            // An empty pot cannot convert the onigiri; one unit is spent per conversion, so a pot
            // with 1 left becomes empty and hides its surface.
            if (IsEmpty)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.no_amount"));
                return;
            }
            
            baseOnigiri.SwapToYakiOnigiri();
            AddAmount(-1);
            OnPointed(grabbedItem);
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     ポットの残量を増減させる.
    /// </summary>
    /// <param name="value">加算分の量.</param>
    public void AddAmount(int value)
    {
        // Clamped to 0..MaxAmount, so amount never leaves that range through this path.
        amount = Mathf.Clamp(amount + value, 0, MaxAmount);
        UpdateVisuals();
    }

    // ----------------------------------------------------------

    private void UpdateVisuals()
    {
        // Surface visible whenever amount is above 0.
        surfaceObj.SetActive(!IsEmpty);
    }

    private void ApplyState()
    {
        amount = savableObject.Amount;
        UpdateVisuals();
    }

    private void SetAmountToSavable()
    {
        // Copies the current amount into the save data when the save asks for state.
        savableObject.Amount = amount;
    }
}
