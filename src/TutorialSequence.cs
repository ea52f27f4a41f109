/*
 * Holds, as an editor-created asset, the ordered list of task groups that make up one tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

// ゲームのチュートリアルシーケンス (タスクグループのリストを含む) を定義する ScriptableObject。
[CreateAssetMenu(fileName = "TutorialSequence", menuName = "GameData/Tutorial Sequence")]
public class TutorialSequence : ScriptableObject
{
    [Header("Sequence of Task Groups")]
    [Tooltip("このチュートリアルで実行するタスクグループのリスト。この順番で進行する")]
    public List<TutorialTaskGroup> taskGroups;
}
