/*
 * Models a measuring cup that is either empty or full: FillRice sets riceAmount to
 * ToolData.maxAmount and shows the rice surface, ResetState empties it, and SavableObject's events
 * store and restore the amount.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// 升クラス
/// </summary>
public class ToolMasu : ToolItemBase
{
    /// <summary>
    /// 各種状態
    /// </summary>
    [Header("Status")]
    public ObscuredInt riceAmount;

    /// <summary>
    /// Rice surface shown while the cup holds rice.
    /// </summary>
    [Header("Settings")]
    [SerializeField] private GameObject riceSurfaceObj;

    /// <summary>
    /// 各種SE
    /// </summary>
    [SerializeField] private AudioClip scoopRiceSound;

    /// <summary>
    /// Capacity taken from the tool's ToolData.
    /// </summary>
    public int MaxAmount => ToolData.maxAmount;

    /// <summary>
    /// Save component that stores the amount.
    /// </summary>
    private SavableObject savableObject;

    /// <summary>
    /// 米有無
    /// </summary>
    public bool HasRice => (int)riceAmount > 0;

    /// <summary>
    /// Calls base first so the GrabbableItem is cached, then caches the save component.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        savableObject = GetComponent<SavableObject>();
    }
    /// <summary>
    /// Subscribes the save handlers.
    /// </summary>
    private void OnEnable()
    {
        // On load, ApplyState restores the amount.
        savableObject.OnApplyState += ApplyState;
        // On save, the amount is stored.
        savableObject.OnGetState += SetAmountToSavable;
    }

    /// <summary>
    /// Unsubscribes the save handlers.
    /// </summary>
    private void OnDisable()
    {
        // Checked before the handlers are removed.
        if (savableObject != null)
        {
            // Removes the load handler.
            savableObject.OnApplyState -= ApplyState;
            // Removes the save handler.
            savableObject.OnGetState -= SetAmountToSavable;
        }
    }

    /// <summary>
    /// Hides the rice surface at start.
    /// </summary>
    private void Start()
    {
        // The surface is hidden at start.
        riceSurfaceObj.SetActive(false);
    }

    /// <summary>
    /// 升に米をすくう
    /// </summary>
    public void FillRice()
    {
        // Always fills to capacity, whatever was there before.
        riceAmount = MaxAmount;
        // Shows the rice surface.
        riceSurfaceObj.SetActive(true);
        // Plays the scoop sound.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(scoopRiceSound);
    }

    /// <summary>
    /// 各種状態初期化
    /// </summary>
    public void ResetState()
    {
        // Empties the cup.
        riceAmount = 0;
        // Hides the rice surface.
        riceSurfaceObj.SetActive(false);
    }

    /// <summary>
    /// Restores the saved amount.
    /// </summary>
    private void ApplyState()
    {
        // The saved amount is taken as is.
        riceAmount = savableObject.Amount;
        // The surface is shown only when the loaded amount is above zero.
        riceSurfaceObj.SetActive(HasRice);
    }

    /// <summary>
    /// Stores the amount for saving.
    /// </summary>
    private void SetAmountToSavable()
    {
        // Stores the current amount in the save data.
        savableObject.Amount = riceAmount;
    }
}
