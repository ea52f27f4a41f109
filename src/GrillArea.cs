/*
 * Grill area whose power state comes from the assigned GrillController, using the base behaviour
 * for everything else.
 */
using UnityEngine;

public class GrillArea : CookingAreaBase
{
    [SerializeField]
    private GrillController grillController;

    protected override ICookingController Controller => grillController;
}
