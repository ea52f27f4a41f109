// Scene-building helpers shared by the host and the tests: objects made the way a scene holds
// them, with their engine references filled by blank objects.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Kit
{
    // A GameObject with the component, under the parent, its empty engine references filled.
    public static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        var c = go.AddComponent<T>();
        Engine.FillReferences(c);
        return c;
    }

    // A panel root with a CanvasGroup, as the scripts' canvases carry one.
    public static GameObject Panel(string name, Transform parent = null) => Make<CanvasGroup>(name, parent).gameObject;

    // A selectable menu button that changes its text colour when selected.
    public static ChangeSelect Button(string name, Transform parent = null)
    {
        var cs = Make<Selectable>(name, parent).gameObject.AddComponent<ChangeSelect>();
        Engine.FillReferences(cs);
        return cs;
    }

    public static GameObject EventSystemObject() => Make<EventSystem>("EventSystem").gameObject;

    // The shared data and art every scene's ResourceManager holds.
    public static ResourceManager Resources(Transform parent = null)
    {
        var rm = Make<ResourceManager>("ResourceManager", parent);
        rm.localizeData = UnityEngine.Resources.Load<LocalizeData>("LocalizeData");
        rm.difficultySettings = UnityEngine.Resources.Load<DifficultySettings>("DifficultySettings");
        rm.allStoreItems.AddRange(UnityEngine.Resources.LoadAll<StoreItemData>("StoreItems"));
        rm.defaultFont = UnityEngine.Resources.Load<TMP_FontAsset>("Art/Fonts/Default");
        rm.zhCnFont = UnityEngine.Resources.Load<TMP_FontAsset>("Art/Fonts/ZhCn");
        rm.zhTwFont = UnityEngine.Resources.Load<TMP_FontAsset>("Art/Fonts/ZhTw");
        rm.krFont = UnityEngine.Resources.Load<TMP_FontAsset>("Art/Fonts/Kr");
        rm.defaultFontMaterials.Add(UnityEngine.Resources.Load<Material>("Art/Fonts/Default_Material"));
        rm.zhCnFontMaterials.Add(UnityEngine.Resources.Load<Material>("Art/Fonts/ZhCn_Material"));
        rm.zhTwFontMaterials.Add(UnityEngine.Resources.Load<Material>("Art/Fonts/ZhTw_Material"));
        rm.krFontMaterials.Add(UnityEngine.Resources.Load<Material>("Art/Fonts/Kr_Material"));
        rm.noriSound = new[] { UnityEngine.Resources.Load<AudioClip>("Art/Sound/Nori") };
        return rm;
    }

    // The managers each scene holds: sound, the event system, dialogs, the scene loader and the
    // mouse pointer.
    public static void SceneManagers()
    {
        Sound();
        EventSystemObject();
        Dialogs();
        Loader();
        Make<MousePointerManager>("MousePointerManager");
    }

    public static SoundManager Sound(Transform parent = null) => Make<SoundManager>("SoundManager", parent);

    // DialogManager with its yes/no and message dialogs, centre message and log template.
    public static DialogManager Dialogs(Transform parent = null)
    {
        var dm = Make<DialogManager>("DialogManager", parent);
        var yesNo = Make<YesNoDialog>("YesNoDialog", dm.transform);
        Engine.SetField(yesNo, "yesButton", Button("Yes", yesNo.transform));
        Engine.SetField(yesNo, "noButton", Button("No", yesNo.transform));
        dm.yesNoDialog = yesNo;
        dm.msgDialog = Make<MsgDialog>("MsgDialog", dm.transform);
        dm.okMsgDialog = Make<MsgDialog>("OkMsgDialog", dm.transform);
        var center = Make<CenterMsgText>("CenterMsg", dm.transform);
        center.gameObject.AddComponent<CanvasGroup>();
        Engine.SetField(dm, "centerMsgText", center);
        Engine.SetField(dm, "originLogObj", Make<TextMeshProUGUI>("LogTemplate", dm.transform).gameObject);
        return dm;
    }

    // SceneLoader with its loading canvas and fader.
    public static SceneLoader Loader(Transform parent = null)
    {
        var loader = Make<SceneLoader>("SceneLoader", parent);
        var alpha = Make<CanvasGroupAlpha>("LoadingFade", loader.transform);
        Engine.SetField(loader, "canvasAlpha", alpha);
        return loader;
    }
}
