/*
 * Tracks which rice ball slots of a mold are filled by toggling one GameObject per slot, all
 * hidden at Start. Filling a slot shows it and raises an interaction event. RemoveOnigiri turns
 * each shown slot into a spawned rice ball and reports that slot's index through OnRemoveOnigiri.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ToolOnigiriMold : ToolItemBase
{
    [Header("Settings")]
    [SerializeField] private GameObject[] onigiriObjects;

    public event System.Action<int> OnRemoveOnigiri;
    /// <summary>
    /// Returns false, instead of throwing, when no slots are assigned.
    /// </summary>
    public ObscuredBool IsAnyOnigiriActive => onigiriObjects != null && onigiriObjects.Length > 0 && onigiriObjects.Any(obj => obj.activeSelf);
    
    public ObscuredBool IsOnigiriActive(int idx) => onigiriObjects[idx].activeSelf;
    
    private void Start()
    {
        foreach (var g in onigiriObjects)
        {
            g.SetActive(false);
        }
    }
    
    public void ActivateOnigiri(int idx)
    {
        onigiriObjects[idx].SetActive(true);
        GameEventCenter.TriggerInteracted("rice_into_mold");
    }

    public void UseOnigiri(int idx)
    {
        onigiriObjects[idx].SetActive(false);
    }
    
    public void RemoveOnigiri()
    {
        for (var i = 0; i < onigiriObjects.Length; ++i)
        {
            if (onigiriObjects[i].activeSelf)
            {
                Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.baseOnigiriPf, onigiriObjects[i].transform.position, onigiriObjects[i].transform.rotation);
                GameEventCenter.TriggerInteracted("remove_from_mold");
                OnRemoveOnigiri?.Invoke(i);
            }
            // Every slot is cleared, including ones that were already empty.
            onigiriObjects[i].SetActive(false);
        }
    }
}
