/*
 * Data asset for one tutorial group: a localized name and tip plus a list of tasks, with a panel
 * height that grows with its content.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアルタスクグループのデータ定義
/// </summary>
[CreateAssetMenu(fileName = "TaskGroup_", menuName = "GameData/Tutorial Task Group")]
public class TutorialTaskGroup : ScriptableObject
{
    [Header("Group Info")]
    public string groupNameKey;
    public string tipsTextKey;
    [Header("Tasks in this Group")]
    [Tooltip("このグループに含まれるタスクのリスト。ここのタスクは順不同で達成可能")]
    public List<TutorialTask> tasks;

    /// <summary>
    /// Height is 140, plus 32 per task, plus 50 when there is a tip: 3 tasks and a tip give 286.
    /// </summary>
    public float RectHeight => 140 + (tasks.Count * 32) + (string.IsNullOrEmpty(tipsTextKey) ? 0 : 50);
    public string GroupName => string.IsNullOrEmpty(groupNameKey) ? "" : ResourceManager.Instance.localizeData.GetLocalizedText(groupNameKey);
    public string TipsText => string.IsNullOrEmpty(tipsTextKey) ? "" : ResourceManager.Instance.localizeData.GetLocalizedText(tipsTextKey);

}
