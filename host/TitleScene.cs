// The title scene as Unity would load it: the platform and game managers, shared resources,
// sound, dialogs, the scene loader, the save-slot screen and the title menu.
using TMPro;
using UnityEngine;

public static class TitleScene
{
    public const string Name = "Title";

    public static void Register() => Engine.RegisterScene(Name, Build);

    public static void Build()
    {
        Kit.Make<PlatformManager>("PlatformManager");
        Kit.Make<SteamPlatform>("SteamPlatform");
        var gm = Kit.Make<GeneralGameManager>("GeneralGameManager");
        gm.gameObject.AddComponent<AudioSource>();
        Kit.Resources();
        Kit.Sound();
        Kit.EventSystemObject();
        Kit.Dialogs();
        Kit.Loader();
        Kit.Make<MousePointerManager>("MousePointerManager");
        SaveSlots();
        Menu();
    }

    // The save-slot screen with its six slots, numbered from 0.
    public static SaveDataUi SaveSlots()
    {
        var ui = Kit.Make<SaveDataUi>("SaveDataUi");
        var root = Kit.Panel("SaveDataCanvas", ui.transform);
        Engine.SetField(ui, "canvasRoot", root);
        var slots = new SaveSlotUiItem[6];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Kit.Make<SaveSlotUiItem>($"Slot{i}", root.transform);
            Engine.SetField(slots[i], "slotNum", i);
        }
        Engine.SetField(ui, "saveSlotItems", slots);
        return ui;
    }

    public static TitleMenu Menu()
    {
        var menu = Kit.Make<TitleMenu>("TitleMenu");
        Engine.SetField(menu, "titleCanvasRoot", Kit.Panel("TitleCanvas", menu.transform));
        var credits = Kit.Panel("CreditsCanvas", menu.transform);
        credits.SetActive(false);
        Engine.SetField(menu, "creditsCanvasRoot", credits);
        return menu;
    }
}
