/*
 * Singleton screen that lists the save slots. Open fills each slot from the stored headers and
 * shows the canvas, while Close hides it and raises OnClose. Slot items call SetInteractable to
 * block input while a load, a new game or a deletion is in progress.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SaveDataUi : SingletonMonoBehaviour<SaveDataUi>
{
    [Header("Status")]
    public bool isShow;

    [Header("References")]
    [SerializeField]
    GameObject canvasRoot = default;
    [SerializeField]
    SaveSlotUiItem[] saveSlotItems = default;

    public event Action OnClose;

    CanvasGroup canvasGroup;

    /// <summary>
    /// The CanvasGroup is cached before the canvas is deactivated, so the screen starts hidden.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        canvasGroup = canvasRoot.GetComponent<CanvasGroup>();
        canvasRoot.SetActive( false );
    }

    public void Open()
    {
        if ( isShow )
        {
            return;
        }
        isShow = true;
        // Open is the only place that fills the slots, so the list reflects the save files as they
        // were when the screen opened.
        UpdateSaveSlotItems();
        SetInteractable( true );
        canvasRoot.SetActive( true );
        EventSystem.current.SetSelectedGameObject( null );
    }

    public void Close()
    {
        if ( !isShow )
        {
            return;
        }
        isShow = false;
        EventSystem.current.SetSelectedGameObject( null );
        canvasRoot.SetActive( false );
        OnClose?.Invoke();
    }

    /// <summary>
    /// Clears every slot first, so slots without a header show as empty. Header i goes to slot i,
    /// and headers beyond the number of slots are dropped.
    /// </summary>
    void UpdateSaveSlotItems()
    {
        foreach ( var item in saveSlotItems)
        {
            item.Clear();
        }
        var headers = SaveDataBridge.GetAllSaveDataHeaders();
        for ( int i=0; i<headers.Count; i++ )
        {
            if ( i < saveSlotItems.Length )
            {
                saveSlotItems[i].SetHeader( headers[i] );
            }
        }
    }

    public void SetInteractable( bool value )
    {
        canvasGroup.interactable = value;
    }
}
