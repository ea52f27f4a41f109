/*
 * Stores a quantity of charcoal with an open or closed lid. The amount drives how many charcoal
 * pieces are visible, and SubInteract toggles the lid with sound. Amount and lid state pass
 * through SavableObject: ApplyState loads them silently, and SetAmountToSavable writes them back,
 * with the amount floored to an integer.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CharcoalBox : InteractableBase
{
    [Header("Status")]
    public bool isOpen;
    /// <summary>
    /// amount is held as an obscured float and kept between 0 and MaxAmount by AddAmount.
    /// </summary>
    public ObscuredFloat amount;

    [Header("Settings")]
    [SerializeField] private GameObject openObj;
    [SerializeField] private GameObject closedObj;
    [SerializeField] private GameObject[] charcoalObjects;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip openSound;
    [SerializeField] private AudioClip closeSound;

    private ItemStatus itemStatus;
    private SavableObject savableObject;
    private ToolItemBase toolItemBase;

    /// <summary>
    /// Gives the fill fraction from 0 to 1. For example, 250 out of a maximum of 1000 is 0.25.
    /// </summary>
    private float AmountRate => Mathf.Clamp01((float)amount / MaxAmount);
    public int MaxAmount
    {
        get
        {
            // The component is fetched here if it has not been cached yet, so MaxAmount also works
            // if it is read before Awake.
            if (toolItemBase == null)
            {
                toolItemBase = GetComponent<ToolItemBase>();
            }
            return toolItemBase.ToolData.maxAmount;
        }
    }



    /// <summary>
    /// UpdateVisuals runs here so the pieces match the initial amount before any saved state is
    /// applied.
    /// </summary>
    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        savableObject = GetComponent<SavableObject>();
        toolItemBase = GetComponent<ToolItemBase>();
        UpdateVisuals();
    }

    /// <summary>
    /// Savable callbacks are subscribed here. OnDisable null-checks savableObject before
    /// unsubscribing.
    /// </summary>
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

    public override void OnPointed(GrabbableItem grabbedItem = null)
    {
        base.OnPointed(grabbedItem);
        // Shows the amount divided by 1000 with one decimal place. For example, 2500 is displayed
        // as "2.5".
        itemStatus.Param1 = ((float)amount / 1000).ToString("F1");

        if (grabbedItem == null)
        {
            // The lid hint is offered only when the hands are empty.
            itemStatus.SubInteractKey = isOpen ? "guide.box_close" : "guide.box_open";
        }
        else
        {
            itemStatus.SubInteractKey = string.Empty;
        }
    }

    public override void SubInteract(GrabbableItem grabbedItem = null)
    {
        base.SubInteract(grabbedItem);
        // OnPointed is called again after toggling so the hint switches between open and close
        // right away.
        ToggleBox();
        OnPointed(grabbedItem);
    }


    /// <summary>
    /// 炭の見た目を更新
    /// </summary>
    private void UpdateVisuals()
    {
        // Rounds up, so any positive amount shows at least one piece. With 5 pieces and a rate of
        // 0.15, 0.75 becomes 1 piece.
        int amountFillCharcoal = Mathf.CeilToInt(AmountRate * charcoalObjects.Length);
        if ((float)amount <= 0)
        {
            amountFillCharcoal = 0;
        }

        for (var i = 0; i < charcoalObjects.Length; i++)
        {
            var shouldBeActive = i < amountFillCharcoal;

            // 現在の状態と異なる場合のみ SetActive を呼ぶ（パフォーマンス改善）
            if (charcoalObjects[i].activeSelf != shouldBeActive)
            {
                charcoalObjects[i].SetActive(shouldBeActive);
            }
        }
    }

    public void AddAmount(ObscuredFloat value)
    {
        // A negative value removes charcoal. For example, with a maximum of 1000, amount 900 plus
        // 300 clamps to 1000, and amount 100 minus 300 clamps to 0.
        amount = Mathf.Clamp((float)amount + (float)value, 0, MaxAmount);
        UpdateVisuals();
    }

    /// <summary>
    /// The playSound flag lets ApplyState restore the lid without audio.
    /// </summary>
    private void OpenBox(bool playSound = true)
    {
        isOpen = true;
        closedObj.SetActive(false);
        openObj.SetActive(true);
        if (playSound) audioSource.PlayOneShot(openSound);
    }

    private void CloseBox(bool playSound = true)
    {
        isOpen = false;
        closedObj.SetActive(true);
        openObj.SetActive(false);
        if (playSound) audioSource.PlayOneShot(closeSound);
    }

    private void ToggleBox()
    {
        if (isOpen)
        {
            CloseBox();
        }
        else
        {
            OpenBox();
        }
    }

    /// <summary>
    /// Restores the saved amount and lid state and refreshes the visuals, without sound.
    /// </summary>
    private void ApplyState()
    {
        amount = savableObject.Amount;
        isOpen = savableObject.IsOpen;

        if (isOpen)
        {
            OpenBox(false);
        }
        else
        {
            CloseBox(false);
        }
        UpdateVisuals();
    }

    private void SetAmountToSavable()
    {
        if (savableObject != null)
        {
            // The amount is floored on save, so 12.7 is stored as 12.
            savableObject.Amount = Mathf.FloorToInt(amount);
            savableObject.IsOpen = isOpen;
        }
    }
}
