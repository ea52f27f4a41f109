/*
 * A bag of nori sheets whose capacity comes from its tool data and whose visible height shrinks as
 * it empties.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class NoriBag : StackableItemBase<NoriSheet>
{
	[SerializeField]
	private float minHeightScale = 0.2f;

	[Header("Nori Bag Settings")]
	[SerializeField]
	private Transform scaleTargetTf;

	private ToolItemBase toolItemBase;

	public override int MaxAmount
	{
		get
		{
			if (toolItemBase == null)
			{
				toolItemBase = GetComponent<ToolItemBase>();
			}
			return toolItemBase.ToolData.maxAmount;
		}
	}

	protected override void UpdateStackVisuals()
	{
		if (scaleTargetTf != null)
		{
			// The scale runs from minHeightScale when empty to 1 when full, so with the default
			// 0.2, half full gives 0.6.
			float heightScale = Mathf.Lerp(minHeightScale, 1f, AmountRate);
			scaleTargetTf.localScale = new Vector3(1f, heightScale, 1f);
		}
	}
}
