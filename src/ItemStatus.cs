/*
 * Holds the localisation keys and parameters an item shows on the reticle and turns them into
 * text. An empty or null key gives an empty string without looking anything up through
 * ResourceManager's LocalizeData, and a prompt counts as available only when its key is set. The
 * grab flags are not stored here: each read checks a GrabbableItem on the same object.
 */
using UnityEngine;

/// <summary>
/// What the reticle shows for an item: its name and detail, and the key guide's prompts.
/// Keys are LocalizeData keys; an empty key shows nothing.
/// </summary>
public class ItemStatus : MonoBehaviour
{
    [Header("Status")]
    public bool isEnable = true;
    public bool keepKeyHelp;
    [SerializeField] private bool isKeepCool;

    [Header("Texts")]
    [SerializeField] private string nameKey;
    [SerializeField] private string detailKey;
    /// <summary>
    /// The params only fill {0} to {2} of the detail text; the name and the prompts are shown
    /// without formatting.
    /// </summary>
    [SerializeField] private string param1;
    [SerializeField] private string param2;
    [SerializeField] private string param3;

    [Header("Prompts")]
    [SerializeField] private string interactKey;
    [SerializeField] private string interactKeyIfItemGrabbed;
    [SerializeField] private string subInteractKey;
    [SerializeField] private string cancelInteractKey;

    public bool IsKeepCool { get => isKeepCool; set => isKeepCool = value; }

    public string NameKey { get => nameKey; set => nameKey = value; }
    public string DetailKey { get => detailKey; set => detailKey = value; }
    public string Param1 { get => param1; set => param1 = value; }
    public string Param2 { get => param2; set => param2 = value; }
    public string Param3 { get => param3; set => param3 = value; }

    public string InteractKey { get => interactKey; set => interactKey = value; }
    public string InteractKeyIfItemGrabbed { get => interactKeyIfItemGrabbed; set => interactKeyIfItemGrabbed = value; }
    public string SubInteractKey { get => subInteractKey; set => subInteractKey = value; }
    public string CancelInteractKey { get => cancelInteractKey; set => cancelInteractKey = value; }

    /// <summary>
    /// Null and empty keys both count as no prompt, which matches the empty text Localize returns
    /// for them.
    /// </summary>
    public bool IsInteractable => !string.IsNullOrEmpty(interactKey);
    public bool IsInteractableIfItemGrabbed => !string.IsNullOrEmpty(interactKeyIfItemGrabbed);
    public bool IsSubInteractable => !string.IsNullOrEmpty(subInteractKey);
    public bool IsCancelInteractable => !string.IsNullOrEmpty(cancelInteractKey);

    /// <summary>
    /// An empty nameKey gives "" without touching ResourceManager.
    /// </summary>
    public string Name => Localize(nameKey);

    /// <summary>
    /// The detail text with Param1 to Param3 put in its {0} to {2}.
    /// </summary>
    public string Detail => string.IsNullOrEmpty(detailKey) ? "" : string.Format(Localize(detailKey), param1, param2, param3);

    /// <summary>
    /// Each prompt text and its flag above test the same key, so the text is "" whenever the flag
    /// is false.
    /// </summary>
    public string InteractText => Localize(interactKey);
    public string InteractTextIfItemGrabbed => Localize(interactKeyIfItemGrabbed);
    public string SubInteractText => Localize(subInteractKey);
    public string CancelInteractText => Localize(cancelInteractKey);

    // Grab prompts follow the GrabbableItem on the same object; none means no grab.
    public bool IsGrabbable
    {
        get
        {
            // GetComponent runs on every read, so a GrabbableItem added or removed later is seen
            // at once.
            var item = GetComponent<GrabbableItem>();
            return item != null && item.enableGrab;
        }
    }

    public bool IsGrabbableAll
    {
        get
        {
            var item = GetComponent<GrabbableItem>();
            return item != null && item.enableGrabAll;
        }
    }

    public bool IsGrabbableSubInteract
    {
        get
        {
            var item = GetComponent<GrabbableItem>();
            return item != null && item.subInteractToGrab;
        }
    }

    private static string Localize(string key)
    {
        // ResourceManager.Instance is read on each call, so any non-empty key needs a
        // ResourceManager in the scene.
        return string.IsNullOrEmpty(key) ? "" : ResourceManager.Instance.localizeData.GetLocalizedText(key);
    }
}
