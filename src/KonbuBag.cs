/*
 * A bag of KonbuPiece items whose capacity is its ToolData maxAmount and whose mesh height follows
 * the stored amount. It listens to IngredientPiece.OnIntoMetalTray on the same object and removes
 * the matching number of pieces whenever konbu is moved into a metal tray.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class KonbuBag : StackableItemBase<KonbuPiece>
{
    [Header("Konbu Bag Settings")]
    [SerializeField] private float minHeightScale = 0.2f;
    [SerializeField] private Transform scaleTargetTf;

    private ToolItemBase toolItemBase;
    private IngredientPiece ingredientPiece;
    public override int MaxAmount
    {
        get
        {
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
        // Null check guards unsubscribing when Awake found no IngredientPiece.
        if (ingredientPiece != null)
        {
            ingredientPiece.OnIntoMetalTray -= OnIntoMetalTray;
        }
    }
    
    protected override void UpdateStackVisuals()
    {
        if (scaleTargetTf != null)
        {
            // Height never drops below minHeightScale: with minHeightScale 0.2 and AmountRate 0.5
            // the Y scale is 0.6, and at rate 0 it stays 0.2.
            float newScaleY = Mathf.Lerp(minHeightScale, 1f, AmountRate);
            scaleTargetTf.localScale = new Vector3(1f, newScaleY, 1f);
        }
    }
    
    private void OnIntoMetalTray(int amount)
    {
        // Converts the event amount to pieces with integer division: amount 6 with UnitAmount 2
        // removes 3, and amount 7 also removes 3 since the remainder is dropped.
        AddAmount( -amount / (int)ingredientPiece.UnitAmount);
    }
}
