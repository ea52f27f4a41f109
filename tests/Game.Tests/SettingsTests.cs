// The settings screen from the title and the pause menu, and the language choice.
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Searches inactive objects as well, and Single throws unless there is exactly one.
        /// </summary>
        private static T Find<T>() where T : Object =>
            Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None).Single();

        private static TextMeshProUGUI Label<T>(string field) where T : Component => Engine.GetField<TextMeshProUGUI>(Find<T>(), field);

        private static Slider Slider(string field) => Engine.GetField<Slider>(SettingManager.Instance, field);

        private static Toggle ScreenToggle() => Engine.GetField<Toggle>(SettingManager.Instance, "screenToggle");

        /// <summary>
        /// GetFloat returns false for a name the mixer doesn't expose, so the assert catches a
        /// wrong parameter name.
        /// </summary>
        private static float Mixer(string name)
        {
            Assert.True(Engine.GetField<AudioMixer>(SettingManager.Instance, "audioMixer").GetFloat(name, out float value));
            return value;
        }

        private static GameObject TitleCanvas() => Engine.GetField<GameObject>(TitleMenu.Instance, "titleCanvasRoot");

        private static void OpenFromTitle()
        {
            // One step after the press lets the settings screen show.
            TitleCanvas().GetComponentInChildren<OpenSettingButton>().Pressed();
            Engine.Step();
        }

        [Fact]
        public void SettingsFromTheTitleApplyEachControlAndComeBackOnTheNextStart()
        {
            StartTitle();
            var sm = SettingManager.Instance;
            var settingCanvas = Engine.GetField<GameObject>(sm, "settingCanvasRoot");
            var fpsAnchor = Engine.GetField<GameObject>(Find<FpsLimitSetting>(), "anchorObj");
            // The colour adjustments are read before any change so the brightness effect can be
            // checked on the same profile.
            Find<ExposureApply>().GetComponent<Volume>().profile.TryGet(out ColorAdjustments color);
            OpenFromTitle();
            Assert.True(sm.isShow);
            Assert.True(settingCanvas.activeSelf);
            Assert.False(TitleCanvas().activeSelf);
            // Defaults: a 60 FPS limit with its anchor object hidden, and 0 dB on the SE and Music
            // groups.
            Assert.Equal("60 FPS", Label<FpsLimitSetting>("currentValueText").text);
            Assert.False(fpsAnchor.activeSelf);
            Assert.Equal(0f, Mixer("SE"));
            Assert.Equal(0f, Mixer("Music"));

            Slider("musicVolumeSlider").value = 6;
            Slider("seVolumeSlider").value = 4;
            Slider("envVolumeSlider").value = 0;
            Slider("qualitySlider").value = 0;
            sm.fpsLimitSlider.value = 5;
            sm.vsyncToggle.isOn = false;
            sm.brightnessSlider.value = 3;
            ScreenToggle().isOn = false;
            // One step so the UI change handlers have run before the checks.
            Engine.Step();
            // Sliders at 6 and 4 give -10 and -20 dB; 0 gives -80, the mixer's silent floor.
            Assert.Equal(-10f, Mixer("Music"));
            Assert.Equal(-20f, Mixer("SE"));
            Assert.Equal(-80f, Mixer("Env"));
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            // Step 5 of the FPS slider is no limit: target frame rate -1, labelled Unlimited, with
            // the anchor shown.
            Assert.Equal(-1, Application.targetFrameRate);
            Assert.Equal("Unlimited", Label<FpsLimitSetting>("currentValueText").text);
            Assert.True(fpsAnchor.activeSelf);
            // Brightness 3 gives a post exposure of 1.5.
            Assert.Equal(1.5f, color.postExposure.value);
            Assert.False(Screen.fullScreen);
            // With the full-screen toggle off the window is 1600 by 900.
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            // The vsync toggle is off but vSyncCount is still 1; it turns 0 only once SaveAndExit
            // applies it.
            Assert.Equal(1, QualitySettings.vSyncCount);

            sm.SaveAndExit();
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.False(sm.isShow);
            Assert.False(settingCanvas.activeSelf);
            Assert.True(TitleCanvas().activeSelf);

            // Reloading the title scene makes a new SettingManager, which reads the saved values
            // back.
            Engine.LoadScene(TitleScene.Name);
            Engine.Step();
            sm = SettingManager.Instance;
            Assert.Equal(new[] { 6f, 4f, 0f, 0f, 5f, 3f }, new[] { "musicVolumeSlider", "seVolumeSlider", "envVolumeSlider", "qualitySlider", "fpsLimitSlider", "brightnessSlider" }.Select(f => Slider(f).value));
            Assert.False(sm.vsyncToggle.isOn);
            Assert.False(ScreenToggle().isOn);
            Assert.Equal(-10f, Mixer("Music"));
            Assert.Equal(-20f, Mixer("SE"));
            Assert.Equal(-80f, Mixer("Env"));
            Assert.Equal(-1, Application.targetFrameRate);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SettingsFromThePauseMenuSetTheCameraOnClose()
        {
            PauseManager pause = null;
            PlayerCamera playerCamera = null;
            Engine.Build(() =>
            {
                // The pause test builds its scene by hand from the kit parts, with the title
                // scene's difficulty and settings screens and a player camera.
                Kit.Make<GeneralGameManager>("GeneralGameManager");
                Kit.Resources();
                Kit.Sound();
                Kit.EventSystemObject();
                TitleScene.Difficulty();
                TitleScene.Settings();
                pause = Kit.Make<PauseManager>("PauseManager");
                Engine.GetField<GameObject>(pause, "pauseCanvas").AddComponent<CanvasGroup>();
                Engine.SetField(pause, "buttons", new GameObject[0]);
                playerCamera = Kit.Make<PlayerCamera>("PlayerCamera");
            });
            var sm = SettingManager.Instance;
            var lens = Engine.GetField<CinemachineCamera>(playerCamera, "cinemachineCam");
            var tilt = Engine.GetField<CinemachineInputAxisController>(playerCamera, "axisController").Controllers[1];
            Engine.RunSeconds(1.1f);
            // Defaults after 1.1 seconds: a 60 degree field of view and a tilt gain of -1,
            // inverted.
            Assert.Equal(60f, lens.Lens.FieldOfView);
            Assert.Equal(-1f, tilt.Input.Gain, 3);

            GameEventCenter.TriggerPause();
            new GameObject("SettingButton").AddComponent<OpenSettingButton>().Pressed();
            sm.fovSlider.value = 90;
            sm.sensitivitySlider.value = 20;
            sm.invertVerticalToggle.isOn = false;
            Engine.Step();
            // Slider changes don't reach the camera while the screen is open.
            Assert.Equal(60f, lens.Lens.FieldOfView);

            sm.SaveAndExit();
            // SaveAndExit applies the new field of view to the camera.
            Assert.Equal(90f, lens.Lens.FieldOfView);
            pause.Unpause();
            Engine.Step(2);
            Assert.False(pause.isPause);
            // With invert off the sign flips, and with sensitivity 20 the gain grows, from -1 to
            // 2.
            Assert.Equal(2f, tilt.Input.Gain, 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LanguageStepsAreSavedAndTextsAndFontsFollow()
        {
            StartTitle();
            var gm = GeneralGameManager.Instance;
            var rm = ResourceManager.Instance;
            var langLabel = Label<CurrentLangText>("currentLangText");
            var startLabel = Label<FontLocalize>("text");
            // Before any change the start label uses the default font.
            Assert.Equal(rm.defaultFont, startLabel.font);
            OpenFromTitle();
            Assert.Equal("English", langLabel.text);

            // Stepping back from English gives Korean; three steps forward from Korean give
            // Simplified Chinese. The label's font switches with the language.
            gm.PreviousLang();
            Engine.Step();
            Assert.Equal(("한국어 (Korean)", rm.krFont), (langLabel.text, langLabel.font));
            gm.NextLang();
            gm.NextLang();
            gm.NextLang();
            Engine.Step();
            Assert.Equal(("简体中文", rm.zhCnFont), (langLabel.text, langLabel.font));

            SettingManager.Instance.SaveAndExit();
            // The fallback of -1 makes a missing key fail the assert.
            Assert.Equal((int)GeneralGameManager.LanguageType.Zh_cn, PlayerPrefs.GetInt("Language_", -1));
            // Labels change font on save, not only the language label.
            Assert.Equal(rm.zhCnFont, startLabel.font);
            TitleMenu.Instance.GameStart();
            var noData = Engine.GetField<TextMeshProUGUI>(Slots()[0], "saveDateText");
            // An empty slot reads "No data" in Chinese, in the Chinese font.
            Assert.Equal(("无数据", rm.zhCnFont), (noData.text, noData.font));

            Engine.LoadScene(TitleScene.Name);
            Engine.Step();
            // The saved language comes back when the title scene loads again.
            Assert.Equal(GeneralGameManager.LanguageType.Zh_cn, GeneralGameManager.Instance.lang);
        }
    }
}
