/*
 * Fried item that switches its grab and release sounds to the fried ones when cooking stops at a
 * cook rate of at least 0.95.
 */
using UnityEngine;

public class FryableItem : CookableItem
{
    [SerializeField]
    private AudioClip friedGrabSound;
    [SerializeField]
    private AudioClip friedReleaseSound;

    public override void StopCooking()
    {
        base.StopCooking();

        // This check runs on every stop, including removal from the area, so a cooked item taken
        // out of the fryer gets the fried sounds.
        if (currentCookRate >= NEED_GRILL_RATE)
        {
            grabbableItem.grabSound = friedGrabSound;
            grabbableItem.releaseSound = friedReleaseSound;
        }
    }
}
