/*
 * Adds this object to the BonusManager's list on enable and removes it on destroy.
 */
using UnityEngine;

public class Manekineko : MonoBehaviour
{
	private void OnEnable()
	{
		SingletonMonoBehaviour<BonusManager>.Instance.AddMenekinekoToList(this);
	}

	private void OnDestroy()
	{
		SingletonMonoBehaviour<BonusManager>.Instance.RemoveMenekinekoFromList(this);
	}
}
