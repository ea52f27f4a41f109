/*
 * Abstract base that lets pack and piece code set or change a stack's count through
 * GetComponent<IStackableItem>() without knowing which item type the stack holds.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public abstract class IStackableItem : InteractableBase
{
    public abstract ObscuredInt CurrentAmount { get;}
    public abstract GameObject SpawnItemPf { get;}
    public abstract void SetAmount(ObscuredInt newAmount);
    public abstract void AddAmount(ObscuredInt value);
}
