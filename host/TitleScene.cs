// The title scene as Unity would load it: the platform and game managers, shared resources,
// sound, dialogs, the scene loader, the difficulty choice, the settings, the save-slot screen and
// the title menu. Tests build it without SteamPlatform: they begin behind the ownership check.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static class TitleScene
{
    public const string Name = "Title";

    public static void Register(bool steam = true) => Engine.RegisterScene(Name, () => Build(steam));

    public static void Build(bool steam = true)
    {
        Persistent(steam);
        Kit.SceneManagers();
        Difficulty();
        Settings();
        // The global volume whose exposure follows the brightness setting.
        var volume = Kit.Make<Volume>("GlobalVolume");
        volume.profile.Add<ColorAdjustments>();
        volume.gameObject.AddComponent<ExposureApply>();
        SaveSlots();
        Menu();
    }

    // The objects kept across scenes: PlatformManager marks its object DontDestroyOnLoad, and the
    // managers under it go along (a second copy, as when the title loads again, destroys itself).
    public static PlatformManager Persistent(bool steam = true)
    {
        var system = Kit.Make<PlatformManager>("System");
        if (steam) Kit.Make<SteamPlatform>("SteamPlatform", system.transform);
        Kit.Make<GeneralGameManager>("GeneralGameManager", system.transform).gameObject.AddComponent<AudioSource>();
        Kit.Resources(system.transform);
        return system;
    }

    // The difficulty choice, hidden until opened, with a button for each difficulty; Normal is
    // pressed on opening.
    public static DifficultySelectUi Difficulty()
    {
        var ui = Kit.Make<DifficultySelectUi>("DifficultySelectUi");
        var root = Engine.GetField<GameObject>(ui, "canvasRoot");
        root.SetActive(false);
        foreach (GameDifficulty d in System.Enum.GetValues(typeof(GameDifficulty)))
        {
            var button = Kit.Make<DifficultySelectButton>($"{d}Button", root.transform);
            Engine.SetField(button, "difficulty", d);
            if (d == GameDifficulty.Normal) Engine.SetField(ui, "defaultDifficultyButton", button);
        }
        return ui;
    }

    // The settings screen: whole-number sliders with their ranges and the starting values LoadPref
    // defaults to (set before the handlers, so a saved value that differs raises its change), the
    // handlers their value changes call (vsync applies on closing), and the FPS and language
    // labels on its canvas.
    public static SettingManager Settings()
    {
        var sm = Kit.Make<SettingManager>("SettingManager");
        var root = Engine.GetField<GameObject>(sm, "settingCanvasRoot");
        root.AddComponent<CanvasGroup>();
        Range(sm, "musicVolumeSlider", 0, 10, 8, v => sm.ApplyMusicVolume());
        Range(sm, "seVolumeSlider", 0, 10, 8, v => sm.ApplySeVolume());
        Range(sm, "envVolumeSlider", 0, 10, 8, v => sm.ApplyEnvVolume());
        Range(sm, "qualitySlider", 0, 2, 2, v => sm.ApplyQuality());
        Range(sm, "fpsLimitSlider", 0, 5, 1, v => sm.ApplyFpsLimit());
        Range(sm, "brightnessSlider", -4, 4, 0, null);
        Range(sm, "fovSlider", 40, 100, 60, null);
        Range(sm, "sensitivitySlider", 1, 20, 10, null);
        Engine.GetField<Toggle>(sm, "screenToggle").onValueChanged.AddListener(v => sm.ApplyScreenMode());
        Kit.Make<FpsLimitSetting>("FpsLimitSetting", root.transform);
        Kit.Make<CurrentLangText>("CurrentLangText", root.transform);
        return sm;
    }

    static void Range(SettingManager sm, string field, float min, float max, float start, UnityAction<float> onChanged)
    {
        var slider = Engine.GetField<Slider>(sm, field);
        slider.wholeNumbers = true;
        slider.maxValue = max;
        slider.minValue = min;
        slider.value = start;
        if (onChanged != null) slider.onValueChanged.AddListener(onChanged);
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
        var canvas = Kit.Panel("TitleCanvas", menu.transform);
        Engine.SetField(menu, "titleCanvasRoot", canvas);
        Kit.Make<OpenSettingButton>("SettingButton", canvas.transform);
        Kit.Make<FontLocalize>("StartLabel", canvas.transform);
        var credits = Kit.Panel("CreditsCanvas", menu.transform);
        credits.SetActive(false);
        Engine.SetField(menu, "creditsCanvasRoot", credits);
        return menu;
    }
}
