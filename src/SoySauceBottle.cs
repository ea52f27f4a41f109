/*
 * Tracks the soy sauce in a bottle, lets a held bottle pour into this one, and draws the level
 * through a shader fill rate. Every change goes through AddAmount, which clamps to 0..MaxAmount
 * and calls UpdateVisuals. The amount is saved and restored through SavableObject events, and
 * MaxAmount comes from the ToolNormalItem tool data.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SoySauceBottle : InteractableBase
{
    /// <summary>
    /// Shader property ID looked up once and shared by all bottles.
    /// </summary>
    private static readonly int FillRateShaderID = Shader.PropertyToID("_FillRate");

    [field: Header("Status")]
    public ObscuredInt amount;
    [Header("Settings")]
    [SerializeField]
    private MeshRenderer soysauceSurfaceRenderer;

    [SerializeField]
    private AudioClip pourSound;

    private SavableObject savableObject;
    private ItemStatus itemStatus;
    private ToolNormalItem toolNormalItem;

    private MaterialPropertyBlock matPropBlock;

    public bool IsEmpty
    {
        get { return amount <= 0; }
    }
    public int MaxAmount
    {
        get
        {
            if (toolNormalItem == null)
            {
                toolNormalItem = GetComponent<ToolNormalItem>();
            }
            return toolNormalItem.ToolData.maxAmount;
        }
    }
    /// <summary>
    ///     満量までの残りの量.
    /// </summary>
    public int RemainingAmountToMax
    {
        get { return MaxAmount - amount; }
    }
    /// <summary>
    ///     満量に対する保持量の割合.
    /// </summary>
    public float FillRate
    {
        get
        {
            if (toolNormalItem == null)
            {
                toolNormalItem = GetComponent<ToolNormalItem>();
            }
            // Fraction of capacity clamped to 0..1, e.g. amount 30 of 100 gives 0.3.
            return Mathf.Clamp01((float)amount / MaxAmount);
        }
    }

    private void Awake()
    {
        // A MaterialPropertyBlock sets the fill rate per renderer without creating a copy of the
        // material.
        matPropBlock = new MaterialPropertyBlock();
        savableObject = GetComponent<SavableObject>();
        itemStatus = GetComponent<ItemStatus>();
        toolNormalItem = GetComponent<ToolNormalItem>();

        // A new bottle starts full; a restored one is overwritten by ApplyState.
        amount = MaxAmount;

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
        // Formatted with group separators, e.g. 1200 shows as 1,200 in a culture that uses commas.
        itemStatus.Param1 = amount.ToString("N0");

        if (grabbedItem == null)
        {
            return;
        }
        // 醤油差しを指差し状態で、醤油差しを持ってる場合の表示
        if (grabbedItem.TryGetComponent<SoySauceBottle>(out SoySauceBottle sauceBottle) && !sauceBottle.IsEmpty)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.pour";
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
            // Moves as much as fits: this bottle at 70 of 100 and the held one at 50 give
            // moveAmount 30, leaving 100 here and 20 in the hand.
            int moveAmount = Mathf.Min(sauceBottle.amount, RemainingAmountToMax);
            AddAmount(moveAmount);
            sauceBottle.AddAmount(-moveAmount);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(pourSound);
            // Re-run so the displayed amount reflects the pour immediately.
            OnPointed(grabbedItem);
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     残量を増減させる.
    /// </summary>
    /// <param name="value">加算分の量.</param>
    public void AddAmount(ObscuredInt value)
    {
        // Negative values drain; the result is clamped, so passing -999 to a bottle holding 20
        // leaves 0.
        amount = Mathf.Clamp(amount + value, 0, MaxAmount);
        UpdateVisuals();
    }

    // ----------------------------------------------------------

    private void UpdateVisuals()
    {
        // Reads the renderer's existing block first so other properties already set on it are
        // kept.
        soysauceSurfaceRenderer.GetPropertyBlock(matPropBlock);
        matPropBlock.SetFloat(FillRateShaderID, FillRate);
        soysauceSurfaceRenderer.SetPropertyBlock(matPropBlock);
    }

    private void ApplyState()
    {
        // The saved value is taken as is, without the clamp AddAmount applies.
        amount = savableObject.Amount;
        UpdateVisuals();
    }

    private void SetAmountToSavable()
    {
        savableObject.Amount = amount;
    }
}
