/*
 * A stack of mentaiko fillets whose capacity comes from its tool data and which shrinks when its
 * ingredient is poured into a metal tray.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class MentaikoStack : StackableItemBase<MentaikoFillet>
{
	private ToolItemBase toolItemBase;

	private IngredientPiece ingredientPiece;

	public override int MaxAmount
	{
		get
		{
			// Fetched on first read and cached afterwards.
			if (toolItemBase == null)
			{
				toolItemBase = GetComponent<ToolItemBase>();
			}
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
		{
			ingredientPiece.OnIntoMetalTray -= OnIntoMetalTray;
		}
	}

	private void OnIntoMetalTray(int amount)
	{
		// The amount arrives in ingredient units, and dividing by UnitAmount turns it into stack
		// units, so 6 poured with UnitAmount 2 removes 3.
		AddAmount(-amount / (int)ingredientPiece.UnitAmount);
	}
}
