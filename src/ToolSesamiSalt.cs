/*
 * Tracks a consumable count for a container, kept between 0 and ToolData.maxAmount and starting
 * full. Use takes one at a time and AddSesamiSalt adds a clamped amount. Both of them, like a
 * restore from SavableObject, pick the empty or default grab sound from the resulting count.
 * Update scales the contents Transform vertically to the fill fraction, hides it when empty, and
 * publishes the count to ItemStatus.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ToolSesamiSalt : ToolItemBase
{
    [Header("Status")]
    public ObscuredInt amount;
    
    [Header("Settings")]
    [SerializeField] private Transform sesamiSaltTf;
    [SerializeField] private AudioClip useSound;
    [SerializeField] private AudioClip addSound;
    [SerializeField] private AudioClip defaultGrabSound;
    [SerializeField] private AudioClip emptyGrabSound;
    
    private SavableObject savableObject;
    private ItemStatus itemStatus;

    private float AmountRate
    {
        get
        {
            // Guards the empty case so the scale never turns negative; 15 of 60 gives 0.25.
            if (amount <= 0) return 0;
            return (float)amount / MaxAmount;
        }
    }
    
    public bool IsEmpty => amount <= 0;

    public bool IsMaxAmount => amount >= MaxAmount;

    public int MaxAmount => ToolData.maxAmount;
    public int CurrentAmount => amount;
    public int RemainingForMax => MaxAmount - amount;
    
    protected override void Awake()
    {
        base.Awake();
        amount = MaxAmount;
    }

    private void OnEnable()
    {
        savableObject = GetComponent<SavableObject>();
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

    private void Start()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    private void Update()
    {
        // Eases the height toward the fill fraction each frame instead of setting it directly.
        var amountScaleY = Mathf.Lerp(sesamiSaltTf.localScale.y, AmountRate, Time.deltaTime * 10f);
        sesamiSaltTf.localScale = new Vector3(1, amountScaleY, 1);
        
        // N0 adds group separators and no decimals, as in 1,500.
        itemStatus.Param1 = amount.ToString("N0");
        
        if (sesamiSaltTf.gameObject.activeSelf != amount > 0)
        {
            sesamiSaltTf.gameObject.SetActive(amount > 0);
        }
    }

    public void Use()
    {
        // An empty container does nothing and plays no sound.
        if (amount <= 0) return;
        amount = Mathf.Clamp(amount - 1, 0, MaxAmount);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(useSound);

        if (amount <= 0)
        {
            grabbableItem.grabSound = emptyGrabSound;
            return;
        }
        grabbableItem.grabSound = defaultGrabSound;
    }

    public void AddSesamiSalt(ObscuredInt amount)
    {
        this.amount = Mathf.Clamp(this.amount + amount, 0, MaxAmount);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(addSound);

        // The resulting total, not the added value, decides the grab sound.
        if (this.amount <= 0)
        {
            grabbableItem.grabSound = emptyGrabSound;
            return;
        }
        grabbableItem.grabSound = defaultGrabSound;
    }

    public ObscuredInt GetSesamiSaltAmountToMax()
    {
        // Room left before the maximum, which the refill trigger uses to limit each transfer.
        return MaxAmount - amount;
    }

    private void ApplyState()
    {
        // The saved count is taken as it is, without clamping to the maximum.
        amount = savableObject.Amount;

        if (amount <= 0)
        {
            grabbableItem.grabSound = emptyGrabSound;
            return;
        }
        grabbableItem.grabSound = defaultGrabSound;
    }
    
    private void SetAmountToSavable()
    {
        savableObject.Amount = amount;
    }
}
