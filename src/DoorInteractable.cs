/*
 * Turns a door each frame toward an open or a closed local rotation, chosen by isOpen, which
 * Interact toggles. While open, the collider is a trigger so the door can be passed through. Open
 * and close sounds play when a per-frame measure of the door's rotation crosses a threshold
 * relative to the previous frame's value kept in preAngle. Interact also raises an optional
 * tutorial event on opening and refreshes the prompt text.
 */
using UnityEngine;

public class DoorInteractable : InteractableBase
{
    [Header("Status")]
    public bool isOpen = false;
    /// <summary>
    /// Holds the previous frame's squared magnitude of the Euler angle vector, not an angle in
    /// degrees.
    /// </summary>
    [SerializeField] private float preAngle;

    [Header("Settings")]
    [SerializeField] private Transform doorTf;
    [SerializeField] private Vector3 openAngle;
    [SerializeField] private Vector3 closeAngle;
    [SerializeField] private Collider doorCollider;
    [SerializeField] private AudioClip openSound;
    [SerializeField] private AudioClip closeSound;
    [SerializeField] private AudioSource doorAudioSource;

    [Header("Tutorial task id")]
    [SerializeField] private string sendTaskId;

    private ItemStatus itemsStatus;

    private const float CLOSE_ANGLE_THRESHOLD = 10f;
    private const float OPEN_SPEED = 6f;

    private void Awake()
    {
        itemsStatus = GetComponent<ItemStatus>();
    }

    private void Update()
    {
        if (isOpen)
        {
            // The step limit is Time.deltaTime * 6 * 40, which is 240 degrees per second, or about
            // 4 degrees per frame at 60 fps.
            doorTf.localRotation = Quaternion.RotateTowards(doorTf.localRotation, Quaternion.Euler(openAngle), Time.deltaTime * OPEN_SPEED * 40f);
        }
        else
        {
            doorTf.localRotation = Quaternion.RotateTowards(doorTf.localRotation, Quaternion.Euler(closeAngle), Time.deltaTime * OPEN_SPEED * 40f);
        }

        doorCollider.isTrigger = isOpen;

        // 開いた時、音を出す
        if (Mathf.Abs(doorTf.localEulerAngles.sqrMagnitude) > CLOSE_ANGLE_THRESHOLD
            && Mathf.Abs(preAngle) <= CLOSE_ANGLE_THRESHOLD)
        {
            doorAudioSource.PlayOneShot(openSound);
        }
        // 閉まった時、音を出す
        else if (Mathf.Abs(doorTf.localEulerAngles.sqrMagnitude) <= CLOSE_ANGLE_THRESHOLD
            && Mathf.Abs(preAngle) > CLOSE_ANGLE_THRESHOLD)
        {
            doorAudioSource.PlayOneShot(closeSound);
        }

        preAngle = doorTf.localRotation.eulerAngles.sqrMagnitude;
    }

    public override void OnPointed(GrabbableItem pointedItem)
    {
        base.OnPointed(pointedItem);

        itemsStatus.InteractKey = isOpen ? "tool.door.close" : "tool.door.open";
        itemsStatus.InteractKeyIfItemGrabbed = isOpen ? "tool.door.close" : "tool.door.open";
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        isOpen = !isOpen;

        if (isOpen && !string.IsNullOrEmpty(sendTaskId))
            GameEventCenter.TriggerInteracted(sendTaskId);

        // Calling OnPointed again updates the prompt to the new state at once.
        OnPointed(grabbedItem);
    }
}
