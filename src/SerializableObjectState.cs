/*
 * Plain serializable record that SavableObject fills in GetState and reads back in ApplyState;
 * toolDataPath holds the ToolData asset's name, and rotation is kept only as a Y index.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// Minimal data snapshot for one spawned item.
/// </summary>
[System.Serializable]
public class SerializableObjectState
{
    [Tooltip("識別ユニークID")]
    public string uniqueId;
    [Tooltip("アセットパス")]
    public string toolDataPath;
    public Vector3 position;
    [Tooltip("Y軸回転を45度刻みで保存 (0=0°, 1=45°, ..., 7=315°)")]
    public byte angleYindex;
    [Tooltip("中身の個数があるものの場合に使用")]
    public ObscuredInt remainingAmount;
    [Tooltip("Open/Closeの設定があるものの場合に使用")]
    public bool isOpen;
    [Tooltip("冷凍庫に入っているかどうか")]
    public ObscuredBool isInFreezer;
}
