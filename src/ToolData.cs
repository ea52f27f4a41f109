/*
 * Describes a placeable tool: its prefab, whether it is instantiated when saved state is restored,
 * its ground-release and disposal flags, its cooling ability and its storage capacity.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "NewToolData", menuName = "OnigiriShop/Tool Data")]
public class ToolData : ScriptableObject
{
    [Tooltip("復元時にInstantiateしない。初期配置アイテムの場合はTrue")]
    public bool dontInstantiateOnLoad;
    public GameObject toolPrefab;
    public bool canReleaseGround;
    public bool canReleaseOnlyGround;
    public bool cantWaste;
    public bool isHoldToWaste;

    [Header("Tool Properties")]
    public ObscuredBool isKeepCool = false; // 商品を保冷できるかどうか
    public int maxAmount = 1; // 商品の最大格納数
}
