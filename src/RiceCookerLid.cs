/*
 * Turns the lid toward its open or closed angle every frame and makes its collider a trigger while
 * open. It plays a sound when the lid's angle crosses a threshold. Interact flips the target state
 * unless the linked RiceCooker is cooking.
 */
using UnityEngine;

public class RiceCookerLid : InteractableBase
{
    [Header("Status")]
    public bool isOpen;
    [SerializeField] private float preAngle;

    [Header("Settings")]
    [SerializeField] private RiceCooker riceCooker;
    [SerializeField] private Transform anchorTf;
    [SerializeField] private Vector3 openAngle;
    [SerializeField] private Vector3 closeAngle;

    [SerializeField] private Collider lidCollider;

    [SerializeField] private AudioClip openSound;
    [SerializeField] private AudioClip closeSound;
    [SerializeField] private AudioSource doorAudioSource;

    private const float CLOSE_ANGLE_THRESHOLD = 10f;
    private const float OPEN_SPEED = 6f;

    void Update()
    {
        if (isOpen)
        {
            // The step is deltaTime × 6 × 40, which is 240 degrees per second, so a 90 degree
            // swing takes about 0.375 seconds.
            anchorTf.localRotation = Quaternion.RotateTowards(anchorTf.localRotation, Quaternion.Euler(openAngle), Time.deltaTime * OPEN_SPEED * 40f);
        }
        else
        {
            anchorTf.localRotation = Quaternion.RotateTowards(anchorTf.localRotation, Quaternion.Euler(closeAngle), Time.deltaTime * OPEN_SPEED * 40f);
        }

        // While the lid is open its collider is a trigger and stops blocking, and closing makes it
        // solid again.
        lidCollider.isTrigger = isOpen;

        // This frame's and last frame's squared Euler angle length are compared with 10. Rising
        // above 10 plays the open sound, and falling to 10 or below plays the close sound. For
        // example, closed at (0,0,0) gives 0, and after turning 4 degrees about x it gives 16, so
        // the open sound plays once.
        if (Mathf.Abs(anchorTf.localEulerAngles.sqrMagnitude) > CLOSE_ANGLE_THRESHOLD &&
            Mathf.Abs(preAngle) <= CLOSE_ANGLE_THRESHOLD)
        {
            doorAudioSource.PlayOneShot(openSound);
        }
        else if (Mathf.Abs(anchorTf.localEulerAngles.sqrMagnitude) <= CLOSE_ANGLE_THRESHOLD &&
            Mathf.Abs(preAngle) > CLOSE_ANGLE_THRESHOLD)
        {
            doorAudioSource.PlayOneShot(closeSound);

        }

        // preAngle is saved after the comparison so the next frame can detect a crossing.
        preAngle = anchorTf.localRotation.eulerAngles.sqrMagnitude;
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        // 調理中なら開かない
        if (riceCooker.isCooking)
        {
            // The second argument true is passed along with the localized message.
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(
                SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(
                    "msg.cant_open_rice_cooker_lid"
                    ), true);

            return;
        }

        // Toggling only sets the target, and Update does the turning and plays the sounds.
        isOpen = !isOpen;

        // 開けたら
        if (isOpen)
        {
            GameEventCenter.TriggerInteracted("open_rice_cooker");
        }
    }
}
