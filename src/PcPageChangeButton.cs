/*
 * Button handler that switches the PC monitor to the page set in the inspector.
 */
using UnityEngine;

public class PcPageChangeButton : MonoBehaviour
{
    [SerializeField]
    private PcMonitorUi.Page targetPage;

    public void OnPressed()
    {
        SingletonMonoBehaviour<PcMonitorUi>.Instance.SetPage( targetPage );
    }
}
