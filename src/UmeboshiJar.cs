/*
 * Jar of ume whose count is tied to its IngredientPiece: each transfer into a metal tray lowers
 * the jar's count. The maximum comes from the tool data of the ToolItemBase on the same object.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class UmeboshiJar : StackableItemBase<UmePiece>
{
    [SerializeField] private ToolData metalTrayWithUmeData;

    private ToolItemBase toolItemBase;
    private IngredientPiece ingredientPiece;

    public override int MaxAmount
    {
        get
        {
            // Looked up on first read and cached.
            if (toolItemBase == null)
                toolItemBase = GetComponent<ToolItemBase>();

            return toolItemBase.ToolData.maxAmount;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ingredientPiece = GetComponent<IngredientPiece>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        ingredientPiece.OnIntoMetalTray += OnIntoMetalTray;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (ingredientPiece != null)
            ingredientPiece.OnIntoMetalTray -= OnIntoMetalTray;
    }

    private void OnIntoMetalTray(int amount)
    {
        // The amount is divided by UnitAmount to get pieces; IngredientPiece passes UnitAmount, so
        // for example 5 / 5 gives AddAmount(-1), one piece per transfer.
        AddAmount(-amount / (int)ingredientPiece.UnitAmount);
    }
}
