/*
 * Opens the difficulty selector. If a pause manager exists and the game is paused, the pause UI is
 * made non-interactive first.
 */
using UnityEngine;
using UnityEngine.UI;
public class OpenDifficultyButton : MonoBehaviour
{
    /// <summary>
    /// ボタンが押されたときの処理
    /// </summary>
    public void OnPressed()
    {
        //一時停止中ならポーズUIを操作不可に
        if (SingletonMonoBehaviour<PauseManager>.Instance && SingletonMonoBehaviour<PauseManager>.Instance.isPause)
        { SingletonMonoBehaviour<PauseManager>.Instance.SetInteractable(false); }
        SingletonMonoBehaviour<DifficultySelectUi>.Instance.Open();
    }
}
