using UnityEngine;

/// <summary>
/// チュートリアルタスクのデータ定義
/// </summary>
[CreateAssetMenu(fileName = "TutorialTask_", menuName = "GameData/Tutorial Task")]
public class TutorialTask : ScriptableObject
{
    /// <summary>
    /// Which of the parameter fields below is read depends on conditionType; the others can be left
    /// empty.
    /// </summary>
    [Header("Task Info")]
    [Tooltip("UIに表示するタスク内容テキスト(他言語対応キー指定)")]
    public string displayTextKey;

    [Header("Completion Condition")]
    [Tooltip("タスク完了条件")]
    public TutorialTaskCondition conditionType;

    [Header("Condition Parameters")]
    [Tooltip("条件達成に必要なStoreItemData")]
    public StoreItemData requiredStoreItemData;
    /// <summary>
    /// Matched by the prefab's name, as the grabbed item is a copy of the prefab in the scene (a
    /// clone's name ends in "(Clone)").
    /// </summary>
    [Tooltip("条件に必要なGrabbableItem")]
    public GrabbableItem requiredGrabbableItem;
    [Tooltip("条件に必要なInteractable")]
    public string requiredInteractId;
    [Tooltip("条件に必要なOrderMenuItem")]
    public OrderMenuItem requiredOrderMenuItem;
}
