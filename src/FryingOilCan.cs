/*
 * Replaces this oil can with a used-oil can created from the prefab at the same position and
 * rotation, destroys the original grabbable, and calls ForceGrabbing(false) on the new can.
 */
using UnityEngine;

public class FryingOilCan : MonoBehaviour
{
    [SerializeField]
    private ToolData usedOilCanToolData;

    public void SwitchToUsedOilCan()
    {
        // The new can is spawned before the original is destroyed, so the pose is still read from
        // the live transform.
        var usedOilCan = Instantiate(usedOilCanToolData.toolPrefab, transform.position, transform.rotation);
        GetComponent<GrabbableItem>().Destroy();
        usedOilCan.GetComponent<GrabbableItem>().ForceGrabbing(false);
    }
}
