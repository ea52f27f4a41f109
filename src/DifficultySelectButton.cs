/*
 * Drives one difficulty button. Awake looks up the balance data for its GameDifficulty once.
 * OnEnable shows that difficulty's name each time the button is enabled. A press makes the
 * difficulty current in ResourceManager and has DifficultySelectUi update its description and
 * current-difficulty label.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 渡された難易度の設定を開始時に読み込ませるクラス
/// </summary>
public class DifficultySelectButton : MonoBehaviour
{
    [SerializeField]
    private GameDifficulty difficulty;
    [SerializeField]
    private TMPro.TextMeshProUGUI difficultyNameText;

    private GameBalanceData gameBalance;

    private void Awake()
    {
        gameBalance = SingletonMonoBehaviour<ResourceManager>.Instance.difficultySettings.GetBalanceData(difficulty);
    }

    private void OnEnable()
    {
        difficultyNameText.SetTextAndFont(gameBalance.DifficultyName);
    }

    /// <summary>
    /// UnityのButtonで呼ばれる。
    /// </summary>
    public void OnPressed()
    {
        // インスタンスの難易度を更新する。
        SingletonMonoBehaviour<ResourceManager>.Instance.SetDifficulty(difficulty);

        // 内容をUIに反映する
        SingletonMonoBehaviour<DifficultySelectUi>.Instance.SetDifficultyDesc(gameBalance);
        // This runs after SetDifficulty, so the label reads the difficulty that was just chosen.
        SingletonMonoBehaviour<DifficultySelectUi>.Instance.UpdateCurrentDifficultyText();
    }

    public void OnSelected()
    {
    }
}
