/*
 * Opens the settings screen after closing the title menu and the pause canvas. Each is checked
 * with Unity's implicit null test, so a scene without one still works.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 設定UIを開くためのボタン制御用
/// </summary>
public class OpenSettingButton : MonoBehaviour
{
    /// <summary>
    /// ボタンが押された際の処理
    /// </summary>
    public void Pressed()
    {
        //タイトルUIを閉じる
        if (SingletonMonoBehaviour<TitleMenu>.Instance) { SingletonMonoBehaviour<TitleMenu>.Instance.Close(); }
        //一時停止UIを閉じる
        if (SingletonMonoBehaviour<PauseManager>.Instance) { SingletonMonoBehaviour<PauseManager>.Instance.SetActiveCanvas(false); }
        SingletonMonoBehaviour<SettingManager>.Instance.OpenSetting();
    }
}
