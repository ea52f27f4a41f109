/*
 * A mold with a fixed set of onigiri slots, each a child object whose active state marks it as
 * filled. Callers fill slots through GetInactiveOnigiriIndex and ActivateOnigiri and empty them
 * with UseOnigiri. With empty hands, the player's sub-interact calls RemoveOnigiri, which handles
 * every filled slot: it spawns a base onigiri, raises OnRemoveOnigiri with the slot's index and
 * clears the slot. Start hides all slots, so the mold begins empty.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class OnigiriMold : InteractableBase
{
	[Header("Settings")]
	[SerializeField]
	private AudioClip inputOnigiriSound;

	public OnigiriMoldToolTrigger[] onigiriMoldToolTriggers;

	[SerializeField]
	private GameObject[] onigiriObjects;

	private GrabbableItem grabbableItem;

	private ItemStatus itemStatus;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool IsAnyOnigiriActive
	{
		get
		{
			if (onigiriObjects != null && onigiriObjects.Length != 0)
			{
				// Reports false when the slot array is unset or empty.
				return onigiriObjects.Any((GameObject obj) => obj.activeSelf);
			}
			return false;
		}
	}

	public event Action<int> OnRemoveOnigiri;

	public int GetInactiveOnigiriIndex()
	{
		for (int i = 0; i < onigiriObjects.Length; i++)
		{
			if (!onigiriObjects[i].activeSelf)
			{
				return i;
			}
		}
		// -1 means every slot is filled.
		return -1;
	}

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool IsOnigiriActive(int idx)
	{
		return onigiriObjects[idx].activeSelf;
	}

	private void Start()
	{
		grabbableItem = GetComponent<GrabbableItem>();
		itemStatus = GetComponent<ItemStatus>();
		foreach (GameObject onigiriObject in onigiriObjects)
		{
			onigiriObject.SetActive(value: false);
		}
	}

	public override void OnPointed(GrabbableItem grabbedItem)
	{
		base.OnPointed(grabbedItem);
		itemStatus.SubInteractKey = string.Empty;
		// The sub-interact guide appears only with empty hands and at least one filled slot.
		if (grabbedItem != null)
		{
			return;
		}
		if ((bool)IsAnyOnigiriActive)
		{
			itemStatus.SubInteractKey = "guide.rice_mold_use";
		}
		else
		{
			itemStatus.SubInteractKey = string.Empty;
		}
	}

	public override void SubInteract(GrabbableItem grabbedItem)
	{
		base.SubInteract(grabbedItem);
		// Removal needs both a filled slot and empty hands, matching the guide set in OnPointed.
		if ((bool)IsAnyOnigiriActive && !(grabbedItem != null))
		{
			RemoveOnigiri();
		}
	}

	public void ActivateOnigiri(int idx, bool playSound = true)
	{
		onigiriObjects[idx].SetActive(value: true);
		GameEventCenter.TriggerInteracted("rice_into_mold");
		if (inputOnigiriSound != null && playSound)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(inputOnigiriSound);
		}
	}

	public void UseOnigiri(int idx)
	{
		onigiriObjects[idx].SetActive(value: false);
	}

	public void RemoveOnigiri()
	{
		for (int i = 0; i < onigiriObjects.Length; i++)
		{
			if (onigiriObjects[i].activeSelf)
			{
				UnityEngine.Object.Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.baseOnigiriPf, onigiriObjects[i].transform.position, onigiriObjects[i].transform.rotation);
				GameEventCenter.TriggerInteracted("remove_from_mold");
				this.OnRemoveOnigiri?.Invoke(i);
			}
			onigiriObjects[i].SetActive(value: false);
		}
		// After every slot is cleared, the mold itself is force-grabbed.
		grabbableItem.ForceGrabbing(true);
	}

	public void ResetState()
	{
		for (int i = 0; i < onigiriObjects.Length; i++)
		{
			onigiriObjects[i].SetActive(value: false);
			// Unlike RemoveOnigiri, this spawns nothing, and it raises OnRemoveOnigiri for every
			// index, filled or not.
			this.OnRemoveOnigiri?.Invoke(i);
		}
	}
}
