/*
 * Unpauses the game, then asks the game manager to unstack the player.
 */
using UnityEngine;
public class UnstackButton : MonoBehaviour
{
    public void OnUnstackButtonPressed()
    {
        //ポーズ解除
        SingletonMonoBehaviour<PauseManager>.Instance.Unpause();
        //人格の積み重ねの解除処理処理を実行
        SingletonMonoBehaviour<ActiveGameManager>.Instance.UnstackPlayer();
    }
}
