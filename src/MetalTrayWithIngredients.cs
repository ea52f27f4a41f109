/*
 * A metal tray holding a count of one ingredient kind, fixed by thisTrayItemData. With empty
 * hands, Interact gives the player one spawned piece. With a ready ingredient of the same kind, it
 * pours in whole units up to the cap of 20. With another tray of the same kind, it takes that
 * tray's whole contents if they fit. A blend shape on the surface follows the fill level, and the
 * base visuals are used when no renderer is set.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MetalTrayWithIngredients : StackableItemBase<IngredientPiece>
{
	[SerializeField]
	private TrayReadyItemData thisTrayItemData;

	[SerializeField]
	private SkinnedMeshRenderer ingredientsSurfaceMeshRenderer;

	public const int MAX_AMOUNT = 20;

	public TrayReadyItemData ThisTrayItemData => thisTrayItemData;

	public override int MaxAmount => MAX_AMOUNT;

	public int RemainingAmountToMax => MaxAmount - CurrentAmount;

	protected override void UpdateStackVisuals()
	{
		if (ingredientsSurfaceMeshRenderer == null)
		{
			base.UpdateStackVisuals();
		}
		else
		{
			// The weight is 100 times one minus AmountRate, so an AmountRate of 0.25 gives 75 and
			// a full tray gives 0.
			ingredientsSurfaceMeshRenderer.SetBlendShapeWeight(0, (1f - AmountRate) * 100f);
		}
	}

	public override void OnPointed(GrabbableItem playerGrabbedItem)
	{
		itemStatus.InteractKeyIfItemGrabbed = "";
		if (playerGrabbedItem == null)
		{
			return;
		}
		if (playerGrabbedItem.TryGetComponent<IngredientPiece>(out var ingredient) && ingredient.ItemData == thisTrayItemData)
		{
			itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
		}
	}

	public override void Interact(GrabbableItem playerGrabbedItem)
	{
		if (playerGrabbedItem == null)
		{
			// An empty tray does nothing; otherwise one spawned piece is force-grabbed and one
			// unit is removed.
			if (CurrentAmount > 0)
			{
				UnityEngine.Object.Instantiate(spawnItemPrefab, base.transform.position, base.transform.rotation).GetComponent<GrabbableItem>()?.ForceGrabbing(true);
				AddAmount(-1);
			}
			return;
		}
		if (playerGrabbedItem.TryGetComponent<IngredientPiece>(out var ingredient))
		{
			if (!ingredient.IsReady)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(ingredient.NotReadyMsgKey), true);
				return;
			}
			if (ingredient.ItemData != thisTrayItemData)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.mismatch_ingredient"), true);
				return;
			}
			// This rejects the pour when even one unit would overflow: at 19 with UnitAmount 2,
			// the tray counts as full.
			if (CurrentAmount + ingredient.UnitAmount > MaxAmount)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"), true);
				return;
			}
			// Moves the largest whole number of units that fits both the tray's room and the
			// ingredient's remainder, so room 9, remainder 15 and UnitAmount 2 give a minimum of
			// 9, then 9 / 2 * 2 = 8.
			int movedAmount = Mathf.Min(RemainingAmountToMax, ingredient.TotalRemainingAmount) / ingredient.UnitAmount * ingredient.UnitAmount;
			AddAmount(movedAmount);
			// Stackable sources are told the moved amount through their event; other sources are
			// destroyed.
			if (ingredient.isStackable)
			{
				ingredient.TriggerIntoMetalTray(movedAmount);
			}
			else
			{
				playerGrabbedItem.Destroy();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(putinSound);
		}
		else
		{
			if (!playerGrabbedItem.TryGetComponent<MetalTrayWithIngredients>(out var otherTray))
			{
				return;
			}
			if (otherTray.ThisTrayItemData != thisTrayItemData)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.mismatch_ingredient"), true);
			}
			else if (CurrentAmount + otherTray.CurrentAmount > MaxAmount)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"), true);
			}
			else
			{
				// The merge is all or nothing: the other tray is set to zero but not destroyed.
				AddAmount(otherTray.CurrentAmount);
				otherTray.AddAmount(-otherTray.CurrentAmount);
			}
		}
	}
}
