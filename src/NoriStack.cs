/*
 * A stack of nori sheets whose capacity comes from its tool data, shown by scaling a transform's
 * height with the sheet count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class NoriStack : StackableItemBase<NoriSheet>
{
	[SerializeField]
	private float heightPerNori = 1f;

	[Header("Nori-Specific Settings")]
	[SerializeField]
	private Transform scaleNoriTf;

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
		if (scaleNoriTf != null)
		{
			// The height follows the count, not AmountRate, so 3 sheets at heightPerNori 1 give a
			// Y scale of 3, with X and Z kept.
			float height = (int)CurrentAmount * heightPerNori;
			Vector3 localScale = scaleNoriTf.localScale;
			scaleNoriTf.localScale = new Vector3(localScale.x, height, localScale.z);
		}
	}
}
