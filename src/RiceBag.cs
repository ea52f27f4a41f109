/*
 * Tracks how much rice a bag holds, as a stack amount capped by the tool data's maxAmount, and
 * moves the rice surface between two local positions to match it. The bag must be open before
 * anything else happens: pointing always shows the open or close hint, and only an open bag offers
 * scoop or put-back hints. Interact moves rice between the bag and a held ToolMasu or ToolKama,
 * then reruns OnPointed so the hint matches the new amounts. SubInteract toggles open and closed,
 * and the open flag round-trips through the SavableObject on save and load.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// In-game 3D representation of the rice bag.
/// Shows the remaining rice amount by moving the rice surface between two positions.
///
/// Interaction: a measuring cup scoops rice out or puts it back; a pot with no water puts raw rice back.
/// </summary>
public class RiceBag : StackableItemBase<RiceBag>
{
    [Header("Status")]
    [SerializeField] private bool isOpen = false;
    // ── Public ────────────────────────────────────────────────────────────
    public override int MaxAmount
    {
        get
        {
            // Looked up lazily on first read, so MaxAmount works even when it is queried before
            // anything else has set toolItemBase.
            if (toolItemBase == null)
            {
                toolItemBase = GetComponent<ToolItemBase>();
            }
            return toolItemBase.ToolData.maxAmount;
        }
    }

    // ── StackableItemBase overrides ───────────────────────────────────────

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        // Set before the early returns so the open or close hint shows whatever is held; the
        // grabbed-item hint starts empty and only an open bag fills it in.
        itemStatus.SubInteractKey = isOpen ? "guide.box_close" : "guide.box_open";
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (playerGrabbedItem == null) return;
        if (!isOpen) return;

        if (playerGrabbedItem.TryGetComponent(out ToolMasu masu))
        {
            itemStatus.InteractKeyIfItemGrabbed = masu.riceAmount > 0 ? "guide.put_back" : "guide.scoop";
            return;
        }
        if (playerGrabbedItem.TryGetComponent(out ToolKama kama))
        {
            // A ToolKama only gets a hint when it has no water and some raw rice, matching the
            // checks Interact makes.
            itemStatus.InteractKeyIfItemGrabbed = kama.IsWaterEmpty && kama.rawRiceAmount > 0
                ? "guide.put_back" : string.Empty;
        }
    }

    [Header("Rice Bag Settings")]
    [SerializeField] GameObject closeBagObj;
    [SerializeField] GameObject openBagObj;
    [SerializeField] GameObject riceSurfaceObj;
    [SerializeField] Vector3 riceMaxPos;
    [SerializeField] Vector3 riceMinPos;
    [SerializeField] AudioClip openSound;
    [SerializeField] AudioClip addRiceSound;
    [SerializeField] AudioSource audioSource;


    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        if (playerGrabbedItem == null) return;

        if (!isOpen)
        {
            // 袋が閉じている時はおすすめメッセージを表示
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.bag_is_close"), true);
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out ToolMasu masu))
        {
            // Put-back is refused whole rather than partly: with CurrentAmount 8, a cup of 3 and
            // MaxAmount 10, 11 exceeds 10 and nothing moves. An empty cup adds zero, so scooping
            // passes this check while the bag is at or below its maximum.
            if (CurrentAmount + masu.riceAmount > MaxAmount)
            {
                // 満タンを超えて戻すことはできない
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"), true);
                return;
            }

            if (masu.riceAmount > 0)
            {
                AddAmount(masu.riceAmount);
                masu.ResetState();
                audioSource.PlayOneShot(addRiceSound);
            }
            else
            {
                // The cup takes a full cup's worth (masu.MaxAmount), or what is left in the bag
                // when that is less.
                int scooped = Mathf.Min(CurrentAmount, masu.MaxAmount);
                masu.FillRice();
                // The assignment after FillRice decides the cup's final amount, so it holds
                // exactly what the next line takes out of the bag.
                masu.riceAmount = scooped;
                AddAmount(-scooped);
            }
            OnPointed(playerGrabbedItem);
            return;
        }
        if (playerGrabbedItem.TryGetComponent(out ToolKama kama))
        {
            if (!kama.IsWaterEmpty)
            {
                // Rice can't be put back once water is in the pot
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cant_back_in_water"), true);
                return;
            }
            if (kama.rawRiceAmount <= 0) return;
            // Unlike the cup, the pot may return only part of its rice: with 5 raw in the pot and
            // room for 2, the bag gains 2 and the pot keeps 3.
            int toMove = Mathf.Min(kama.rawRiceAmount, RemainingForMax);
            AddAmount(toMove);
            kama.AddRawRice(-toMove);
            audioSource.PlayOneShot(addRiceSound);
            OnPointed(playerGrabbedItem);
        }
    }

    public override void SubInteract(GrabbableItem grabbedItem)
    {
        base.SubInteract(grabbedItem);
        ToggleBag();
    }

    // ── Visual ────────────────────────────────────────────────────────────

    protected override void UpdateStackVisuals()
    {
        // AmountRate 0 puts the surface at riceMinPos, 1 at riceMaxPos, and 0.5 halfway between.
        riceSurfaceObj.transform.localPosition = Vector3.Lerp(riceMinPos, riceMaxPos, AmountRate);
    }

    public void OpenBag(bool playSound = true)
    {
        isOpen = true;
        closeBagObj.SetActive(false);
        openBagObj.SetActive(true);
        if (playSound && openSound != null)
        {
            audioSource.PlayOneShot(openSound);
        }
        UpdateStackVisuals();
    }

    void CloseBag(bool playSound = true)
    {
        isOpen = false;
        closeBagObj.SetActive(true);
        openBagObj.SetActive(false);
        if (playSound && openSound != null)
        {
            audioSource.PlayOneShot(openSound);
        }
    }
    private ToolItemBase toolItemBase;

    void ToggleBag()
    {
        if (isOpen)
        {
            CloseBag();
        }
        else
        {
            OpenBag();
        }
    }

    // ── Save state ────────────────────────────────────────────────────────

    protected override void LoadState()
    {
        base.LoadState();
        isOpen = savableObject.IsOpen;
        if (isOpen)
        {
            // Sound is suppressed so loading a saved open or closed bag plays no clip.
            OpenBag(false);
        }
        else
        {
            CloseBag(false);
        }
    }

    protected override void SetStateToSavable()
    {
        base.SetStateToSavable();
        savableObject.IsOpen = isOpen;
    }
}
