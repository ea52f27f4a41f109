/*
 * Pressing interact shows the PC monitor UI, whatever item is held.
 */
using UnityEngine;

public class PcMonitorInteractable : InteractableBase
{
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        // UIを表示
        SingletonMonoBehaviour<PcMonitorUi>.Instance.Show();
    }
}
