/*
 * Carries the persisted fields of one item and converts them to and from a
 * SerializableObjectState. GetState first raises OnGetState so subscribers can write their current
 * values into amount and isOpen, then snapshots position, a rotation rounded to 45-degree steps
 * and a freezer flag found by raycast. ApplyState waits one frame, restores the fields, may
 * destroy a keep-cool item found outside the freezer, and then raises OnApplyState. Start gives
 * the item a GUID only when it has no ID yet.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Attach to every pickable item that should be persisted.
/// </summary>
public class SavableObject : MonoBehaviour
{
    [Header("Data Link")]
    public ToolData toolData;
    public event Action OnApplyState;
    public event Action OnGetState;

    [Header("Settings")]
    [SerializeField] private GameObject replaceItemPfIfNotFreeze;

    [Header("Unique ID")]
    [Tooltip("シーン内で一意なID。右クリックメニューから生成可能。初期配置アイテムは予め生成しておく")]
    [SerializeField] private string uniqueId = "";

    [Header("Status")]
    [SerializeField] private ObscuredInt amount = 0;
    [SerializeField] private ObscuredBool isOpen = false;
    [SerializeField] private ObscuredBool isDontSave = false;
    [SerializeField] private ObscuredBool isInFreezer = false;
    public string UniqueID => uniqueId;
    public ObscuredInt Amount { get => amount; set => amount = value; }
    public ObscuredBool IsOpen { get => isOpen; set => isOpen = value; }
    public ObscuredBool IsDontSave { get => isDontSave; set => isDontSave = value; }
    ObscuredBool IsInDeliveryBox
    {
        get
        {
            if (transform.parent != null && transform.parent.TryGetComponent(out DeliveryBox deliveryBox))
            {
                return true;
            }
            return false;
        }
    }

    void Start()
    {
        GenerateAndSetUniqueID();
    }

    /// <summary>
    /// A parent with a DeliveryBox component or the dont-save flag each makes the item unsavable;
    /// only the direct parent is examined.
    /// </summary>
    public bool IsInSavableState()
    {
        if (IsInDeliveryBox)
        {
            return false;
        }
        if (isDontSave)
        {
            return false;
        }
        return true;
    }

    public SerializableObjectState GetState()
    {
        OnGetState?.Invoke();
        // Rounds the Y angle to the nearest eighth of a turn: 100° gives 2 (90°), and 350° rounds
        // to 8, which % 8 wraps to 0.
        byte angleYindex = (byte)(Mathf.RoundToInt(transform.eulerAngles.y / 45f) % 8);

        return new SerializableObjectState
        {
            uniqueId = uniqueId,
            toolDataPath = toolData.name,
            position = transform.position,
            angleYindex = angleYindex,
            remainingAmount = amount,
            isOpen = isOpen,
            isInFreezer = CheckInFreezer()
        };
    }
    public void ApplyState(SerializableObjectState state)
    {
        StartCoroutine(ApplyStateRoutine(state));
    }

    //なぜかCSVをloadするときにCanMoveがtrueにならず、掴めなくなるのでCoroutineで少し待つ。
    IEnumerator ApplyStateRoutine(SerializableObjectState state)
    {
        yield return null;
        transform.position = state.position;
        // Restores rotation about Y only; any X or Z tilt the item had when saved is lost.
        float yAngle = state.angleYindex * 45f;
        transform.rotation = Quaternion.Euler(0f, yAngle, 0f);
        uniqueId = state.uniqueId;
        amount = state.remainingAmount;
        isOpen = state.isOpen;
        isInFreezer = state.isInFreezer;

        // Runs after isInFreezer is restored from the save, so the decision uses the saved flag,
        // not a new raycast.
        ReplaceNotFreezeItem();
        // Still raised when ReplaceNotFreezeItem destroyed the object, because Unity's Destroy
        // takes effect at the end of the frame.
        OnApplyState?.Invoke();
    }

    public void GenerateAndSetUniqueID()
    {
        if (!string.IsNullOrEmpty(uniqueId))
        {
            return;
        }
        uniqueId = Guid.NewGuid().ToString();
    }

    ObscuredBool CheckInFreezer()
    {
        bool inFreezer = false;
        // The ray starts 0.01 units above the pivot and reaches 0.1 units down, so it finds what
        // the item stands on.
        if (Physics.Raycast(new Ray(transform.position + Vector3.up * 0.01f, Vector3.down), out RaycastHit hit, 0.1f)
            && hit.collider != null)
        {
            if (hit.collider.TryGetComponent(out FreezerTray freezerTray))
            {
                inFreezer = true;
            }
            // A second ray is cast from the hit object's own position, so an item resting on
            // something that sits on a FreezerTray also counts as in the freezer.
            if (Physics.Raycast(new Ray(hit.collider.transform.position + Vector3.up * 0.003f, Vector3.down), out RaycastHit hit2, 0.1f)
                && hit2.collider != null)
            {
                if (hit2.collider.TryGetComponent(out FreezerTray freezerTray2))
                {
                    inFreezer = true;
                }
            }
        }
        return inFreezer;
    }

    void ReplaceNotFreezeItem()
    {
        if (!toolData.isKeepCool)
        {
            return;
        }
        if (isInFreezer)
        {
            return;
        }
        if (replaceItemPfIfNotFreeze != null)
        {
            Instantiate(replaceItemPfIfNotFreeze, transform.position, transform.rotation);
            Destroy(gameObject);
            return;
        }
        Destroy(gameObject);
    }

    // ── Editor utility ────────────────────────────────────────────────────

    /// <summary>Context menu: regenerate the unique ID.</summary>
    [ContextMenu("Generate Unique ID")]
    public void GenerateUniqueIdForEditor() => uniqueId = System.Guid.NewGuid().ToString();
}
