/*
 * One save slot on the save screen. SetHeader shows a header's number, date, difficulty and day,
 * or a no-data text, and keeps that header. OnSelectData then either loads the slot or starts a
 * coroutine that asks for a difficulty and creates new data. Loading, new data and deletion all
 * switch off the save screen's input first; the coroutines switch it back on when they end without
 * leaving the screen.
 */
using UnityEngine;
using TMPro;

public class SaveSlotUiItem : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    int slotNum = default;

    [Header("References")]
    [SerializeField]
    TextMeshProUGUI slotNumText = default;
    [SerializeField]
    TextMeshProUGUI saveDateText = default;
    [SerializeField]
    TextMeshProUGUI difficultyText = default;
    [SerializeField]
    TextMeshProUGUI daysText = default;
    [SerializeField]
    GameObject deleteButton = default;

    /// <summary>
    /// Null after Clear until SetHeader runs; OnSelectData does nothing while it is null.
    /// </summary>
    SaveDataHeader saveDataHeader = default;

    public void Clear()
    {
        saveDataHeader = null;
        slotNumText.text = $"{slotNum+1}.";
        saveDateText.text = "";
        difficultyText.text = "";
        daysText.text = "";
    }

    public void SetHeader( SaveDataHeader header )
    {
        saveDataHeader = header;
        // The delete button is shown only for a slot whose file exists.
        deleteButton.SetActive( header.fileExists );
        slotNumText.text = $"{header.slotNum+1}.";
        if ( header.fileExists )
        {
            saveDateText.text = header.saveDate;
            // The stored difficulty number is cast to GameDifficulty to look up its name.
            difficultyText.SetTextAndFont( string.Format( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("ui.savedata.difficulty"), SingletonMonoBehaviour<ResourceManager>.Instance.difficultySettings.GetDifficultyName((GameDifficulty)header.currentDifficulty) ) );
            // A stored currentDays of 0 is shown as day 1.
            daysText.SetTextAndFont( string.Format( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("ui.savedata.days"), header.currentDays+1 ) );
        }
        else
        {
            saveDateText.SetLocalizedText("ui.savedata.no_data");
            difficultyText.text = "";
            daysText.text = "";
        }
    }

    public void OnSelectData()
    {
        if ( saveDataHeader == null )
        {
            return;
        }

        // Input is blocked before either path. The load path then closes the screen, and the
        // new-data path restores input only if the difficulty choice is cancelled.
        SingletonMonoBehaviour<SaveDataUi>.Instance.SetInteractable( false );

        if ( saveDataHeader.fileExists )
        {
            SaveDataBridge.LoadGame( saveDataHeader.slotNum );
            // The slot is loaded before the GameMain scene load starts, and the title canvas is
            // then hidden.
            SingletonMonoBehaviour<GeneralGameManager>.Instance.LoadScene("GameMain");
            SingletonMonoBehaviour<TitleMenu>.Instance.SetActiveTitleCanvas( false );
            SingletonMonoBehaviour<SaveDataUi>.Instance.Close();
        }
        else
        {
            // Create New Data
            StartCoroutine( CreateNewDataRoutine() );
        }
    }

    System.Collections.IEnumerator CreateNewDataRoutine()
    {
        // Select difficulty
        SingletonMonoBehaviour<DifficultySelectUi>.Instance.Open();
        // Waits frame by frame until the difficulty screen closes, then reads its isCanceled.
        yield return new WaitUntil( () => SingletonMonoBehaviour<DifficultySelectUi>.Instance.isShow == false );

        // Create new data
        if ( SingletonMonoBehaviour<DifficultySelectUi>.Instance.isCanceled )
        {
            SingletonMonoBehaviour<SaveDataUi>.Instance.SetInteractable( true );
            yield break;
        }
        SaveDataBridge.CreateNewData( slotNum );
        // Start game
        SingletonMonoBehaviour<GeneralGameManager>.Instance.LoadScene("GameMain");
        SingletonMonoBehaviour<TitleMenu>.Instance.SetActiveTitleCanvas( false );
        SingletonMonoBehaviour<SaveDataUi>.Instance.Close();
    }

    public void OnDeleteData()
    {
        StartCoroutine( DeleteDataRoutine() );
    }

    System.Collections.IEnumerator DeleteDataRoutine()
    {
        SingletonMonoBehaviour<SaveDataUi>.Instance.SetInteractable( false );

        var confirmMsg = string.Format( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("ui.savedata.delete_confirm"), slotNum+1 );
        SingletonMonoBehaviour<DialogManager>.Instance.yesNoDialog.ShowDialog( confirmMsg );

        // Once the dialog has closed, one more frame passes before isYes is read.
        yield return new WaitUntil( () => SingletonMonoBehaviour<DialogManager>.Instance.yesNoDialog.isShow == false );
        yield return null;

        // Only a Yes answer deletes. The row is then redrawn from a new header built for this
        // slot, and the other slots are not reloaded.
        if ( SingletonMonoBehaviour<DialogManager>.Instance.yesNoDialog.isYes )
        {
            SaveDataBridge.DeleteSaveData( slotNum );
            // Update Header
            SetHeader( new SaveDataHeader( slotNum ) );
        }

        SingletonMonoBehaviour<SaveDataUi>.Instance.SetInteractable( true );
    }
}
