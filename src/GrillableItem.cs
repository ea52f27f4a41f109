/*
 * Grilled item that switches its grab and release sounds when cooking stops at a cook rate of 0.95
 * or above. A clip that is left unset keeps the existing sound.
 */
using UnityEngine;

public class GrillableItem : CookableItem
{
    [SerializeField]
    private AudioClip grilledGrabSound;
    [SerializeField]
    private AudioClip grilledReleaseSound;

    public override void StopCooking()
    {
        base.StopCooking();

        // This also runs when the item is lifted off the grill, because RemoveItem calls
        // StopCooking.
        if (currentCookRate >= NEED_GRILL_RATE)
        {
            if (grilledGrabSound != null)
            {
                grabbableItem.grabSound = grilledGrabSound;
            }

            if (grilledReleaseSound != null)
            {
                grabbableItem.releaseSound = grilledReleaseSound;
            }
        }
    }
}
