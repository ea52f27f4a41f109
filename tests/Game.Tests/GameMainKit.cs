// The game scene's common part as a test builds it: the managers every kitchen test needs and the
// player (controller, input, camera, interact, grabber, release guide), on a floor, with the save
// initialised behind the ownership check. Tests add their own objects with Item().
using System;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Tests
{
    public class GameMain
    {
        public const int ItemLayer = 6;
        public static readonly LayerMask Mask = (1 << 0) | (1 << ItemLayer);

        public GameObject Player;
        public PlayerInput Input;
        public PlayerInteract Interact;
        public PlayerGrabber Grabber;
        public Camera Camera;
        public ActiveGameManager Game;
        public ItemDetailUi Detail;

        public InputAction Action(string name) => Input.actions.FindAction(name);

        // What the player reads: the centre message and the pointed item's detail panel.
        public static TextMeshProUGUI CenterMsgText => Engine.GetField<TextMeshProUGUI>(Engine.GetField(DialogManager.Instance, "centerMsgText"), "msgText");

        // The achievements the Steamworks stand-in keeps, in order.
        public static string[] Achievements => ((System.Collections.Generic.HashSet<string>)typeof(Steamworks.SteamUserStats)
            .GetField("achievements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).OrderBy(a => a).ToArray();

        public TextMeshProUGUI DetailText => Engine.GetField<TextMeshProUGUI>(Detail, "itemStatusText");

        // A press and release on the next frame, as a tap.
        public void Tap(string action)
        {
            Action(action).Press();
            Engine.Step();
            Action(action).Release();
            Engine.Step();
        }

        // Holds the action down for the seconds given, then lets go.
        public void Hold(string action, float seconds)
        {
            Action(action).Press();
            Engine.RunSeconds(seconds);
            Action(action).Release();
            Engine.Step();
        }

        // Turns the view to a world point, as the player does with the mouse, and lets the
        // raycasts pick it up.
        public void LookAt(Vector3 point)
        {
            Vector3 flat = point - Player.transform.position;
            flat.y = 0f;
            if (flat.sqrMagnitude > 0f) Player.transform.rotation = Quaternion.LookRotation(flat);
            Camera.transform.LookAt(point);
            // The grabber waits 0.06 s after the selection changes.
            Engine.RunSeconds(0.2f);
        }

        public void LookAt(Component target) => LookAt(target.transform.position);

        // Builds the scene and starts the day: the save is initialised with the test's player
        // ID, then frames run until ActiveGameManager has started the game. A scene name registers
        // the builder under it, so the game's own reload of the scene builds it again.
        public static GameMain Start(Action addObjects = null, string scene = null)
        {
            var main = new GameMain();
            Action build = () =>
            {
                // In the game the system objects come from the title; a test starting here makes
                // them once, and a reload of the scene keeps them. SteamPlatform stands as it does
                // once past its check: on an inactive object, whose Start (the check) never runs.
                if (PlatformManager.instance == null)
                {
                    var system = TitleScene.Persistent(false);
                    system.playerID = GameTest.PlayerId;
                    var steam = new GameObject("SteamPlatform");
                    steam.SetActive(false);
                    steam.transform.SetParent(system.transform, false);
                    steam.AddComponent<SteamPlatform>();
                }
                Kit.SceneManagers();
                TitleScene.Settings();
                Kit.Make<StatusUi>("StatusUi");

                var floor = new GameObject("Floor");
                floor.transform.position = new Vector3(0f, -0.45f, 0f);
                floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

                main.Game = Kit.Make<ActiveGameManager>("ActiveGameManager");
                main.Game.spawnPosTf = new GameObject("SpawnPos").transform;
                main.Game.releaseDisablePosTf = new GameObject("ReleaseDisablePos").transform;
                main.Game.releaseDisablePosTf.position = new Vector3(100f, 0f, 0f);

                // The player's pointing runs before the detail panel reads the pointed item.
                main.BuildPlayer();
                var reticle = Kit.Make<ReticleManager>("Reticle");
                main.Detail = reticle.gameObject.AddComponent<ItemDetailUi>();
                Engine.FillReferences(main.Detail);
                Engine.SetField(main.Detail, "layerMask", Mask);
                Engine.FillReferences(reticle.gameObject.AddComponent<KeyGuideUi>());

                addObjects?.Invoke();
            };
            if (scene == null) Engine.Build(build);
            else
            {
                Engine.RegisterScene(scene, build);
                Engine.LoadScene(scene);
            }
            SaveDataBridge.Initialize();
            Engine.RunUntil(() => main.Game.isGameActive, 600);
            Engine.Step(10);
            return main;
        }

        void BuildPlayer()
        {
            Player = new GameObject("Player");
            var controller = Player.AddComponent<CharacterController>();
            controller.height = 1.7f;
            controller.center = new Vector3(0f, 0.9f, 0f);
            Input = Player.AddComponent<PlayerInput>();
            Player.AddComponent<PlayerInputHandler>();
            Player.AddComponent<PlayerManager>();

            var cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.transform.SetParent(Player.transform, false);
            cam.transform.localPosition = new Vector3(0f, 1.6f, 0.3f);
            Camera = cam.AddComponent<Camera>();
            var vcam = cam.AddComponent<CinemachineCamera>();
            var axis = cam.AddComponent<CinemachineInputAxisController>();
            // The body turns with PlayerMove; the camera only tilts.
            axis.Controllers[1].Input.InputAction = Input.actions.FindAction("Look");
            var playerCamera = cam.AddComponent<PlayerCamera>();
            Engine.SetField(playerCamera, "cinemachineCam", vcam);
            Engine.SetField(playerCamera, "axisController", axis);

            var move = Player.AddComponent<PlayerMove>();
            Engine.SetField(move, "camTf", cam.transform);
            Interact = Player.AddComponent<PlayerInteract>();
            Engine.SetField(Interact, "layerMask", Mask);

            Grabber = Player.AddComponent<PlayerGrabber>();
            Engine.SetField(Grabber, "defaultLayerMask", Mask);
            Engine.SetField(Grabber, "toolLayerMask", Mask);
            foreach (var (field, pos) in new[] { ("grabPosTf", 0.5f), ("largeItemGrabPosTf", 0.6f), ("middleItemGrabPosTf", 0.45f), ("smallItemGrabPosTf", 0.4f) })
            {
                var tf = new GameObject(field).transform;
                tf.SetParent(cam.transform, false);
                tf.localPosition = new Vector3(0f, -0.3f, pos);
                Engine.SetField(Grabber, field, tf);
            }

            // The guide is on the Ignore Raycast layer; its trigger box reaches it through its
            // Rigidbody.
            var guide = new GameObject("ReleaseGuide") { layer = 2 };
            guide.AddComponent<Rigidbody>();
            var releaseGuide = guide.AddComponent<ReleaseGuide>();
            var guideMesh = new GameObject("GuideMesh") { layer = 2 };
            guideMesh.transform.SetParent(guide.transform, false);
            guideMesh.AddComponent<MeshFilter>();
            var guideRenderer = guideMesh.AddComponent<MeshRenderer>();
            guideMesh.AddComponent<BoxCollider>().isTrigger = true;
            Engine.SetField(releaseGuide, "guideMeshObj", guideMesh);
            Engine.SetField(Grabber, "releaseGuideObj", guide);
            Engine.SetField(Grabber, "releaseGuideMeshRenderer", guideRenderer);
        }

        // An item as the scenes hold one: the scripts on a root on the item layer, with a child
        // box collider (the interact and grab rays take the collider's parent) listed as the
        // grabbable's colliders, and a mesh whose bounds the release guide takes.
        public static GameObject Item(string name, Vector3 position, params Type[] components)
        {
            var root = new GameObject(name);
            root.transform.position = position;
            return Item(root, components);
        }

        // Names the item for the reticle (item.<key>.name and .detail) and links its ToolData, as
        // the scene or prefab holds them; with no tool the data is left alone.
        public static GameObject Named(GameObject item, string tool, string key)
        {
            var status = item.GetComponent<ItemStatus>();
            status.NameKey = $"item.{key}.name";
            status.DetailKey = $"item.{key}.detail";
            if (tool == null) return item;
            var data = Resources.Load<ToolData>("Tool_" + tool);
            foreach (var t in item.GetComponents<ToolItemBase>()) Engine.SetField(t, "toolData", data);
            if (item.TryGetComponent(out SavableObject savable)) savable.toolData = data;
            return item;
        }

        // A stack as the scenes hold one: a tap takes out the single given, GrabAll takes the whole.
        public static GameObject Stack(GameObject item, GameObject single)
        {
            item.GetComponent<GrabbableItem>().enableGrab = false;
            item.GetComponent<GrabbableItem>().enableGrabAll = true;
            Engine.SetField(item.GetComponent<IStackableItem>(), "spawnItemPrefab", single);
            return item;
        }

        // The same item as a prefab under a Resources path (ToolData.toolPrefab, Instantiate).
        public static GameObject Prefab(string path, params Type[] components) => Engine.Prefab(path, root => Item(root, components));

        public static GameObject Item(GameObject root, Type[] components)
        {
            root.layer = ItemLayer;
            var col = new GameObject("Col") { layer = ItemLayer };
            col.transform.SetParent(root.transform, false);
            var box = col.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.1f, 0f);
            box.size = new Vector3(0.2f, 0.2f, 0.2f);
            var mesh = col.AddComponent<MeshFilter>();
            mesh.sharedMesh = new Mesh { name = root.name, bounds = new Bounds(box.center, box.size) };
            foreach (var t in components)
            {
                var c = root.AddComponent(t);
                Engine.FillReferences(c);
                if (c is GrabbableItem g)
                {
                    Engine.SetField(g, "cols", new Collider[] { box });
                    g.meshFilters = new[] { mesh };
                }
            }
            return root;
        }
    }

    // A test in the game scene, with the player's hands and eyes as the tests use them.
    public abstract class GameMainTest : GameTest
    {
        protected GameMain main;

        protected GrabbableItem Held => main.Grabber.grabbedItem;

        protected string Shown => main.DetailText.text;

        // A key's text in the current language.
        protected static string Text(string key) => ResourceManager.Instance.localizeData.GetLocalizedText(key);

        protected static string CenterMsg => GameMain.CenterMsgText.text;

        protected static string Detail(string item, params object[] args) => Text($"item.{item}.name") + "\n" + string.Format(Text($"item.{item}.detail"), args);

        // Points at the item: a collider at its centre, anything else a little above its origin.
        protected void Look(Component target) => main.LookAt(target is Collider c ? c.bounds.center : target.transform.position + Vector3.up * 0.1f);

        protected void Look(GameObject target) => Look(target.transform);

        // Points at the item and presses the action once: empty-handed, Interact grabs it or takes
        // one out.
        protected void Use(Component target, string action = "Interact")
        {
            Look(target);
            main.Tap(action);
        }

        protected void Use(GameObject target, string action = "Interact") => Use(target.transform, action);

        // Puts what is held down at the spot.
        protected void PutDown(Vector3 spot)
        {
            main.LookAt(spot);
            main.Tap("Interact");
        }
    }
}
