/*
 * Models a rice bag whose amount stays between 0 and the ToolData maximum, with open and closed
 * visuals and a rice surface that rises and falls with the fill level. AddRice and UseRice change
 * the amount and set the surface visibility at once, while Update keeps easing the surface toward
 * its target height and publishes the amount to ItemStatus. A SavableObject on the same object
 * receives the amount and open flag through OnGetState and hands them back through OnApplyState.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ToolRiceBag : ToolItemBase
{
    [Header("Status")] 
    [SerializeField] private bool isOpen;
    public ObscuredInt amount;

    [Header("Settings")]
    [SerializeField] private GameObject closeBagObj;
    [SerializeField] private GameObject openBagObj;
    [SerializeField] private GameObject riceSurfaceObj;
    [SerializeField] private Vector3 riceMaxPos;
    [SerializeField] private Vector3 riceMinPos;
    [SerializeField] private AudioClip openSound;
    [SerializeField] private AudioClip addRiceSound;
    [SerializeField] private AudioSource audioSource;
    
    private SavableObject savableObject;
    private ItemStatus itemStatus;
    private ToolItemBase toolItemBase;

    public int MaxAmount
    {
        get
        {
            // Fetched on demand, so the maximum can be read even before Awake has cached the
            // component.
            if (toolItemBase == null) toolItemBase = GetComponent<ToolItemBase>();
            return toolItemBase.ToolData.maxAmount;
        }
    }
    
    public int RemainingAmountForMax => MaxAmount - amount;
    
    /// <summary>
    /// Fraction of capacity, kept in 0..1: 250 of 1000 gives 0.25, so the surface sits a quarter of
    /// the way from riceMinPos to riceMaxPos.
    /// </summary>
    public float RiceFillRate => Mathf.Clamp01((float)amount / MaxAmount);

    public bool IsRiceMax => amount >= MaxAmount;

    protected override void Awake()
    {
        base.Awake();
        savableObject = GetComponent<SavableObject>();
        toolItemBase = GetComponent<ToolItemBase>();
        // Starts full. Start then calls ResetState, which sets the amount to the maximum again and
        // closes the bag.
        amount = MaxAmount;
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

    private void Start()
    {
        itemStatus = GetComponent<ItemStatus>();
        ResetState();
    }

    private void Update()
    {
        itemStatus.Param1 = amount.ToString();
        
        if (riceSurfaceObj.activeSelf)
        {
            var targetPos = Vector3.Lerp(riceMinPos, riceMaxPos, RiceFillRate);
            // Covers a share of the remaining distance each frame, about a sixth at 60 frames per
            // second, so the surface glides instead of jumping.
            riceSurfaceObj.transform.localPosition = Vector3.Lerp(riceSurfaceObj.transform.localPosition, targetPos, Time.deltaTime * 10f);
        }
    }

    public void AddRice(ObscuredInt value)
    {
        // Clamped, so overfilling stops at the maximum and a large negative value cannot go below
        // zero.
        amount = Mathf.Clamp(amount + value, 0, MaxAmount);
        UpdateRiceSurface();
        audioSource.PlayOneShot(addRiceSound);
    }

    public void UseRice(ObscuredInt value)
    {
        amount = Mathf.Clamp(amount - value, 0, MaxAmount);
        UpdateRiceSurface();
    }

    private void UpdateRiceSurface()
    {
        // The surface is hidden only while the bag is empty and reappears as soon as rice is
        // added.
        if (riceSurfaceObj.activeSelf != amount > 0)
        {
            riceSurfaceObj.SetActive(amount > 0);
        }
        
        var targetPos = Vector3.Lerp(riceMinPos, riceMaxPos, RiceFillRate);
        riceSurfaceObj.transform.localPosition = Vector3.Lerp(riceSurfaceObj.transform.localPosition, targetPos, Time.deltaTime * 10f);
    }

    public void ResetState()
    {
        isOpen = false;
        amount = MaxAmount;
        riceSurfaceObj.SetActive(true);
        riceSurfaceObj.transform.localPosition = riceMaxPos;
        closeBagObj.SetActive(true);
        openBagObj.SetActive(false);
    }

    public void OpenBag(bool playSound = true)
    {
        isOpen = true;
        closeBagObj.SetActive(false);
        openBagObj.SetActive(true);

        if (playSound)
        {
            audioSource.PlayOneShot(openSound);
        }
    }

    public void CloseBag(bool playSound = true)
    {
        isOpen = false;
        closeBagObj.SetActive(true);
        openBagObj.SetActive(false);
        
        if (playSound)
        {
            audioSource.PlayOneShot(openSound);
        }
    }

    public void ToggleBag()
    {
        if (isOpen)
        {
            CloseBag();
            return;
        }
        
        OpenBag();
    }
    
    /// <summary>
    /// Restores saved state without sound, rebuilding the rice surface from the saved amount and
    /// the open or closed visuals from the saved flag.
    /// </summary>
    private void ApplyState()
    {
        amount = savableObject.Amount;
        isOpen = savableObject.IsOpen;
        // Only visibility is restored here; Update then eases the surface to the restored fill
        // height.
        riceSurfaceObj.SetActive(amount > 0);

        if (isOpen)
        {
            OpenBag(false);
            return;
        }
        
        CloseBag(false);
    }

    private void SetAmountToSavable()
    {
        savableObject.Amount = amount;
        savableObject.IsOpen = isOpen;
    }
}
