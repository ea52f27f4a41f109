/*
 * Gives access to the game's yes/no, message and OK dialogs, a centered message and a capped
 * on-screen log. Update keeps the mouse unlocked while any of the three dialogs is shown and
 * gamepad mode is off. Log entries are clones of an inactive template placed under logParentTf.
 * Before each add the list drops entries that were destroyed elsewhere, and when the list holds
 * logLimit entries the oldest one is destroyed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class DialogManager : SingletonMonoBehaviour<DialogManager>
{
    [Header("Settings")]
    public YesNoDialog yesNoDialog;
    public MsgDialog msgDialog;
    public MsgDialog okMsgDialog;

    [SerializeField]
    private CenterMsgText centerMsgText;

    [Header("Log Settings")]
    [SerializeField]
    private GameObject originLogObj;
    [SerializeField]
    private Transform logParentTf;
    [SerializeField]
    private AudioClip noticeSound;

    [Header("Status")]
    [SerializeField]
    private List<GameObject> logList = new List<GameObject>();

    [SerializeField]
    private int logLimit = 5;

    public const float LOG_LIFE_TIME = 7f;

    protected override void Awake()
    {
        base.Awake();

        originLogObj.SetActive(false); // 堅牢性の獲得
        // The centered text stays hidden until ShowCenterMsg activates it.
        centerMsgText.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (IsShowAnyDialog() && !SingletonMonoBehaviour<GeneralGameManager>.Instance.isUseGamepad)
        {
            MousePointerManager.Unlock(false);
        }
    }

    public bool IsShowAnyDialog()
    {
        if (yesNoDialog.isShow)
        {
            return true;
        }
        if (msgDialog.isShow)
        {
            return true;
        }
        if (okMsgDialog.isShow)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the dialogs that are currently shown get closed. The yes/no dialog is closed with
    /// false.
    /// </summary>
    public void CloseAll()
    {
        if (yesNoDialog.isShow)
        {
            yesNoDialog.Close(false);
        }
        if (msgDialog.isShow)
        {
            msgDialog.Close();
        }
        if (okMsgDialog.isShow)
        {
            okMsgDialog.Close();
        }
    }

    private void CheckLogList()
    {
        // The index advances only when an entry is kept, because RemoveAt shifts the later entries
        // down. A destroyed log object compares equal to null in Unity, which is how such entries
        // are detected.
        for (int i = 0; i < logList.Count;)
        {
            if (logList[i] == null)
            {
                logList.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    public void AddSimpleLog(string msg, bool playSound = false)
    {
        // true maps to noticeSound and false to null, and null plays no sound in the overload
        // below.
        AddSimpleLog(msg, playSound ? noticeSound : null);
    }

    public void AddSimpleLog(string msg, AudioClip clip)
    {
        CheckLogList(); // まずはListの掃除
        // Example: with logLimit 5 and five live entries, the oldest is destroyed and the new one
        // brings the count back to 5.
        if (logList.Count >= logLimit)
        {
            Destroy(logList[0]); // Listで一番古いLogを破壊(クリア)
            logList.RemoveAt(0);
        }
        // ログリストに追加するためのオブジェクトを作成
        GameObject logObj = Instantiate(originLogObj, logParentTf);
        // 表示用テキストにエレメントの値をセット
        logObj.GetComponent<TextMeshProUGUI>().text = msg;
        logObj.SetActive(true); // このタイミングでアクティブにするとStartが呼ばれるので、Originは非アクティブに設定済み。
        logList.Add(logObj);

        if (clip != null)
        {
            SoundManager.Instance.PlayOneShot(clip);
        }
    }

    public void ShowCenterMsg(string msg, bool playSound = false)
    {
        // The sound plays only when playSound is set and noticeSound is assigned.
        if (playSound && noticeSound != null)
        {
            SoundManager.Instance.PlayOneShot(noticeSound);
        }

        // The text object is activated once. ShowMessage then runs on every call.
        if (!centerMsgText.gameObject.activeSelf)
        {
            centerMsgText.gameObject.SetActive(true);
        }
        centerMsgText.ShowMessage(msg);
    }
}
