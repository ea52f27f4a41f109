// A day begins from a save (objects restored, the game started, the tutorial on day
// 0), and the player moves, looks, points at items, grabs, turns and places them.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class DayStartAndPlayerTests : GameMainTest
    {
        /// <summary>
        /// Day's builder sets these fields. Calling Day again after ResetSession replaces them with
        /// the new scene's objects.
        /// </summary>
        ToolKama pot;
        ToolHolder holder;
        TutorialManager tutorial;
        KeyHelp keyHelp;
        AudioSource music;

        /// <summary>
        /// A floor point in front of the player where there is room to put things down.
        /// </summary>
        static readonly Vector3 Free = new Vector3(0.5f, 0.05f, 1.5f);

        /// <summary>
        /// Instantiates a registered prefab at a position, turned by yaw degrees about the vertical
        /// axis.
        /// </summary>
        static GameObject Spawn(string path, Vector3 pos, float yaw = 0f) => Object.Instantiate(Engine.GetPrefab(path), pos, Quaternion.Euler(0f, yaw, 0f));

        // The prefabs the ToolData and StoreItemData name, registered before anything loads them.
        static void Prefabs()
        {
            // The components shared by the savable stacking tools; each prefab appends its own
            // type.
            Type[] stack = { typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject), typeof(ToolItemBase) };
            var single = GameMain.Prefab("Prefabs/Tools/Ajifry", typeof(ItemStatus), typeof(GrabbableItem));
            var thawed = GameMain.Prefab("Prefabs/Tools/Thawed", typeof(ItemStatus), typeof(GrabbableItem));
            // The rice bag's large grab type sends it to the large items' grab point.
            var bag = GameMain.Named(GameMain.Prefab("Prefabs/Tools/RiceBag", stack.Append(typeof(RiceBag)).ToArray()), "RiceBag", "rice_bag");
            bag.GetComponent<GrabbableItem>().grabPosType = GrabbableItem.GrabPosType.LargeSizeItem;
            // The delivery box is linked to the Rice store item.
            var box = GameMain.Prefab("Prefabs/Delivery/Rice", typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject), typeof(DeliveryBox));
            GameMain.Named(box, "Delivery_Rice", "delivery_box");
            Engine.SetField(box.GetComponent<DeliveryBox>(), "storeItemData", Resources.Load<StoreItemData>("StoreItems/Rice"));
            foreach (var (name, type) in new[] { ("Ajifry", typeof(AjifryFrozenStack)), ("Ebiten", typeof(EbitenFrozenStack)) })
            {
                // Each frozen stack is tied to the single Ajifry prefab it puts down one at a
                // time. Only the Ajifry stack gets a thawed replacement, so an Ebiten stack left
                // out has none.
                var frozen = GameMain.Stack(GameMain.Named(GameMain.Prefab($"Prefabs/Tools/{name}FrozenStack", stack.Append(type).ToArray()), name + "FrozenStack", "ajifry_frozen_stack"), single);
                if (name == "Ajifry") Engine.SetField(frozen.GetComponent<SavableObject>(), "replaceItemPfIfNotFreeze", thawed);
            }
        }

        // The game scene: the common part with music, the day clock, the tutorial, the PC, the key
        // help, the pot in the scene (id "kama") and its holder.
        void Day(Action addObjects = null)
        {
            // The prefabs are registered before Start, because loading a save instantiates them.
            Prefabs();
            main = GameMain.Start(() =>
            {
                var bgm = Kit.Make<BgmManager>("BgmManager");
                // The music source is kept so the tests can check what plays after a load.
                music = (AudioSource)Engine.GetField(bgm, "audioSource");
                // Every playlist under Playlists is given, so the Default one named in the save is
                // among them.
                Engine.SetField(bgm, "allPlayLists", Resources.LoadAll<MusicPlaylistData>("Playlists").ToList());
                Kit.Make<DayTimeManager>("DayTimeManager");
                tutorial = Kit.Make<TutorialManager>("TutorialManager");
                Engine.SetField(tutorial, "initialTutorialSequence", Resources.Load<TutorialSequence>("Tutorial/FirstDay"));
                var pc = Kit.Make<PcMonitorUi>("PcMonitorUi");
                Engine.SetField(pc, "inputActions", All<UnityEngine.InputSystem.PlayerInput>()[0].actions);
                keyHelp = Kit.Make<KeyHelp>("KeyHelp");
                Engine.SetField(keyHelp, "canvasRoot", Kit.Panel("KeyHelpCanvas", keyHelp.transform));

                // The pot is a scene object with the fixed id "kama". After a reload, the first
                // test asserts that the scene's own pot ends up in the holder.
                pot = GameMain.Named(GameMain.Item("Kama", new Vector3(0.5f, 0.05f, 1f), typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject), typeof(ToolKama)), "Kama", "kama").GetComponent<ToolKama>();
                Engine.SetField(pot.GetComponent<SavableObject>(), "uniqueId", "kama");
                // The holder takes only the pot's tool data, checks its first box collider, and
                // holds the pot 0.2 above itself.
                holder = GameMain.Item("KamaHolder", new Vector3(-0.5f, 0.05f, 1.4f), typeof(ToolHolder)).GetComponent<ToolHolder>();
                holder.targetToolData = Resources.Load<ToolData>("Tool_Kama");
                Engine.SetField(holder, "targetCol", holder.GetComponentInChildren<BoxCollider>());
                holder.HoldPosTf.localPosition = new Vector3(0f, 0.2f, 0f);
                // Test-specific objects are added inside the builder, so they exist on both
                // starts.
                addObjects?.Invoke();
            });
        }

        [Fact]
        public void ADayBeginsWithTheSavedObjectsRestoredAndTheGameStarted()
        {
            // Day 0: the tutorial runs; the player opens the box and the bag, puts the pot in its
            // holder, and the day is saved.
            Day();
            // On day 0 the tutorial starts at its first group.
            Assert.Equal(0, Engine.GetField(tutorial, "currentGroupIndex"));
            var box = Spawn("Prefabs/Delivery/Rice", new Vector3(-0.6f, 0.05f, 0.8f)).GetComponent<DeliveryBox>();
            var bag = Spawn("Prefabs/Tools/RiceBag", new Vector3(0.4f, 0.05f, 1.6f), 90f).GetComponent<RiceBag>();
            // SubInteract opens the box and the bag. Taking 1200 from the bag's 5000 leaves the
            // 3800 checked after the reload.
            Use(box, "SubInteract");
            Use(bag, "SubInteract");
            bag.AddAmount(-1200);
            Use(pot);
            // The pot cannot go on the floor: no guide there, Interact keeps it in hand.
            PutDown(Free);
            Assert.True(pot.IsGrabbed);
            Assert.False(((GameObject)Engine.GetField(main.Grabber, "releaseGuideObj")).activeSelf);
            // At the holder's point the pot goes into the holder.
            PutDown(holder.HoldPosTf.position);
            Assert.Equal(pot, holder.holdingToolItem);
            // The save carries day 1, 300 exp and the Default playlist, and the reload checks each
            // of them.
            SaveDataBridge.CurrentDays = 1;
            SaveDataBridge.CurrentExp = 300;
            SaveDataBridge.CurrentBgmPlaylistName = "Default";
            SaveDataBridge.SaveGame();

            // Day 1, a new start: the save is read and the objects come back as they were.
            ResetSession();
            Day();
            Assert.True(main.Game.isGameActive);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.True(music.isPlaying);
            // The Default playlist plays its Shop01 clip.
            Assert.Equal("Shop01", music.clip.name);
            // With 300 exp the shop starts the day at level 3, and on day 1 the tutorial stays
            // off.
            Assert.Equal(3, (int)main.Game.shopLvOnDayStart);
            Assert.False(tutorial.gameObject.activeSelf);

            bag = Assert.Single(All<RiceBag>());
            Assert.Equal(3800, (int)bag.CurrentAmount);
            // The bag keeps its open state, its position and its 90 degree yaw.
            Assert.True((bool)Engine.GetField(bag, "isOpen"));
            Assert.Equal(new Vector3(0.4f, 0.05f, 1.6f), bag.transform.position);
            Assert.Equal(90f, bag.transform.eulerAngles.y, 1);
            box = Assert.Single(All<DeliveryBox>());
            // The box comes back open, so its interaction becomes taking things out.
            Assert.True(box.isOpen);
            Assert.Equal("tool.shipping_box.take_out", box.GetComponent<ItemStatus>().InteractKey);
            Assert.Equal(pot, holder.holdingToolItem);
            Assert.Equal(holder.HoldPosTf, pot.transform.parent);
            Assert.Empty(Engine.Exceptions);
        }
        [Fact]
        public void KeepCoolItemsSavedOutsideAFreezerTrayAreReplacedOrRemovedWhenTheDayBegins()
        {
            // A freezer tray on the floor: a stack on it stays, those left out thaw or spoil.
            void Freezer()
            {
                var tray = new GameObject("FreezerTray");
                tray.transform.position = new Vector3(-0.5f, 0.05f, 0.8f);
                // The tray's box is 0.05 tall with its center 0.025 up, so its top sits at y 0.1,
                // where the first stack is placed.
                var box = tray.AddComponent<BoxCollider>();
                box.center = new Vector3(0f, 0.025f, 0f);
                box.size = new Vector3(0.4f, 0.05f, 0.4f);
                tray.AddComponent<FreezerTray>();
            }
            Day(Freezer);
            // The stack on the tray is cut by 3 to 7. A second Ajifry stack and an Ebiten stack
            // stand on the floor.
            Spawn("Prefabs/Tools/AjifryFrozenStack", new Vector3(-0.5f, 0.1f, 0.8f)).GetComponent<AjifryFrozenStack>().AddAmount(-3);
            Spawn("Prefabs/Tools/AjifryFrozenStack", new Vector3(0.5f, 0.05f, 0.8f));
            Spawn("Prefabs/Tools/EbitenFrozenStack", new Vector3(0.5f, 0.05f, 1.6f));
            Engine.Step(2);
            SaveDataBridge.SaveGame();

            ResetSession();
            Day(Freezer);
            // Only the stack on the tray remains, still holding 7.
            var kept = Assert.Single(All<AjifryFrozenStack>());
            Assert.Equal(new Vector3(-0.5f, 0.1f, 0.8f), kept.transform.position);
            Assert.Equal(7, (int)kept.CurrentAmount);
            // The Ajifry stack left out is replaced by its thawed item at the same spot. The
            // Ebiten stack has no replacement and is gone.
            var thawed = Assert.Single(All<GrabbableItem>(), g => g.name.StartsWith("Thawed"));
            Assert.Equal(new Vector3(0.5f, 0.05f, 0.8f), thawed.transform.position);
            Assert.Empty(All<EbitenFrozenStack>());
            Assert.Empty(Engine.Exceptions);
        }
        [Fact]
        public void MoveWalksWithFootstepsAndLookTurnsUntilControlIsLockedOrTheSettingsAreOpen()
        {
            Day();
            // Footsteps are added after start, with their references filled and one step clip, so
            // played clips can be counted.
            var steps = main.Player.AddComponent<PlayerFootstep>();
            Engine.FillReferences(steps);
            Engine.SetField(steps, "footstepSounds", new[] { new AudioClip { name = "Step" } });
            var stepAudio = (AudioSource)Engine.GetField(steps, "audioSource");
            // Walks forward for one second.
            main.Action("Move").SetValue(new Vector2(0f, 1f));
            Engine.RunSeconds(1f);
            main.Action("Move").SetValue(Vector2.zero);
            Engine.Step();
            Assert.InRange(main.Player.transform.position.z, 2.5f, 3f);
            Assert.InRange(stepAudio.playedClips.Count, 2, 3);

            // Look turns the body sideways and tilts the camera.
            main.Action("Look").SetValue(new Vector2(10f, 5f));
            Engine.Step();
            main.Action("Look").SetValue(Vector2.zero);
            // A camera pitch of 355 is a 5 degree tilt wrapped into Unity's 0 to 360 range.
            Assert.Equal(0.96f, main.Player.transform.eulerAngles.y, 3);
            Assert.Equal(355f, main.Camera.transform.localEulerAngles.x, 1);

            // Locked control or an open settings screen: no walking, turning, steps or grabbing.
            var item = GameMain.Item("Item", main.Player.transform.position + main.Player.transform.forward, typeof(ItemStatus), typeof(GrabbableItem));
            main.LookAt(item.transform.position);
            Vector3 pos = main.Player.transform.position;
            Quaternion rot = main.Player.transform.rotation;
            int played = stepAudio.playedClips.Count;
            // Two ways of locking are tried in turn. The flag is cleared at the end of each pass,
            // but the settings screen stays open until SaveAndExit.
            foreach (var lockIt in new Action[] { () => GeneralGameManager.isLockControl = true, SettingManager.Instance.OpenSetting })
            {
                lockIt();
                main.Action("Move").SetValue(new Vector2(0f, 1f));
                main.Action("Look").SetValue(new Vector2(10f, 0f));
                main.Tap("Interact");
                Engine.RunSeconds(1f);
                main.Action("Move").SetValue(Vector2.zero);
                main.Action("Look").SetValue(Vector2.zero);
                Assert.Equal(pos, main.Player.transform.position);
                Assert.Equal(rot, main.Player.transform.rotation);
                Assert.Equal(played, stepAudio.playedClips.Count);
                Assert.False(main.Grabber.IsItemGrabbed);
                GeneralGameManager.isLockControl = false;
            }

            // The player taken away just as the view reaches the item grabs it on coming back.
            SettingManager.Instance.SaveAndExit();
            // The player faces 3 units above the item while only the camera turns to it.
            main.LookAt(item.transform.position + Vector3.up * 3f);
            main.Camera.transform.LookAt(item.transform.position);
            Engine.Step();
            // A second camera tagged MainCamera takes over while the player is inactive.
            var away = new GameObject("CutsceneCamera") { tag = "MainCamera" };
            away.AddComponent<Camera>();
            main.Player.SetActive(false);
            Engine.Step();
            away.SetActive(false);
            main.Player.SetActive(true);
            Engine.RunSeconds(0.2f);
            main.Tap("Interact");
            Assert.True(main.Grabber.IsItemGrabbed);
            Assert.Empty(Engine.Exceptions);
        }
        [Fact]
        public void PointingShowsTheItemAndInteractGrabsTurnsAndPlacesItWhereThereIsRoom()
        {
            ToolReleaseFixedPos spot = null;
            Day(() =>
            {
                var shelf = new GameObject("Shelf");
                shelf.transform.position = new Vector3(0f, 0.05f, 1.6f);
                // The shelf's box spans z 1.5 to 1.7 and is 0.6 tall.
                shelf.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.6f, 0.2f);
                // A mat with a fixed spot for the rice bag at its back corner.
                spot = GameMain.Item("BagMat", new Vector3(1f, 0.05f, 0.6f), typeof(ToolReleaseFixedPos)).GetComponent<ToolReleaseFixedPos>();
                spot.targetToolData = Resources.Load<ToolData>("Tool_RiceBag");
                // The fixed spot sits 0.05 right, 0.05 back and 0.2 up from the mat.
                spot.releasePosTf.localPosition = new Vector3(0.05f, 0.2f, 0.05f);
            });
            // The bag starts with 5000 g, as the detail text shows.
            var bag = Spawn("Prefabs/Tools/RiceBag", new Vector3(-0.3f, 0.05f, 1f), 90f).GetComponent<RiceBag>();
            var text = main.DetailText;
            var keyGuide = main.Detail.GetComponent<KeyGuideUi>();
            var helpRoot = (GameObject)Engine.GetField(keyHelp, "canvasRoot");

            // Pointing: name and detail, the grab guide, the reticle's interact mark; the key help
            // makes way for the detail.
            main.LookAt(bag);
            Assert.Equal("Rice bag\nRice left: 5000 g", text.text.Replace("\r", ""));
            Assert.True(((GameObject)Engine.GetField(main.Detail, "itemStatusUi")).activeSelf);
            Assert.True(((GameObject)Engine.GetField(keyGuide, "grabGuide")).activeSelf);
            Assert.True(((GameObject)Engine.GetField(ReticleManager.Instance, "interactObj")).activeSelf);
            Assert.Equal(0f, helpRoot.GetComponent<CanvasGroup>().alpha);

            // Interact grabs it to the large items' grab point; the key help shows "put one down".
            main.Tap("Interact");
            // The LargeSizeItem grab type puts the bag under largeItemGrabPosTf.
            Assert.Equal(Engine.GetField(main.Grabber, "largeItemGrabPosTf"), bag.transform.parent);
            Assert.True(helpRoot.activeSelf);
            Assert.True(((GameObject)Engine.GetField(keyHelp, "releaseOneObj")).activeSelf);
            // One step of ItemRotate sets the release angle to 135.
            main.Action("ItemRotate").SetValue(1f);
            Engine.Step();
            main.Action("ItemRotate").SetValue(0f);
            Assert.Equal(135f, main.Grabber.releaseAngle);

            // Against the shelf the guide is red and Interact keeps the bag in hand.
            var guide = (GameObject)Engine.GetField(main.Grabber, "releaseGuideObj");
            var guideColor = ((MeshRenderer)Engine.GetField(main.Grabber, "releaseGuideMeshRenderer")).sharedMaterial;
            // z 1.45 is just in front of the shelf's face at 1.5, so the guide turns red and the
            // bag stays in hand.
            main.LookAt(new Vector3(0f, 0.05f, 1.45f));
            Assert.True(guide.activeSelf);
            Assert.Equal(Color.red, guideColor.color);
            main.Tap("Interact");
            Assert.True(main.Grabber.IsItemGrabbed);

            // At a free spot it is green, and Interact puts the bag down there, turned.
            main.LookAt(Free);
            Assert.Equal(Color.green, guideColor.color);
            main.Tap("Interact");
            Assert.False(main.Grabber.IsItemGrabbed);
            // A released bag is unparented from the grab point.
            Assert.Null(bag.transform.parent);
            Assert.Equal(Free.x, bag.transform.position.x, 2);
            Assert.Equal(Free.z, bag.transform.position.z, 2);
            // It keeps the 135 degree release angle.
            Assert.Equal(135f, bag.transform.eulerAngles.y, 1);
            Assert.False(helpRoot.activeSelf);

            // On the mat the bag goes to its fixed spot, not where the view meets the mat.
            Use(bag);
            // Aims at a point on the mat, away from the fixed spot.
            main.LookAt(new Vector3(0.95f, 0.25f, 0.55f));
            main.Tap("Interact");
            Assert.False(main.Grabber.IsItemGrabbed);
            Assert.Equal(spot.releasePosTf.position, bag.transform.position);
            Assert.Empty(Engine.Exceptions);
        }
        [Fact]
        public void GrabAllTakesTheWholeStackAndPutsOneItemDownAtATime()
        {
            Day();
            // A full stack holds 10, so putting one down leaves 9.
            var stack = Spawn("Prefabs/Tools/AjifryFrozenStack", new Vector3(0f, 0.05f, 1f)).GetComponent<AjifryFrozenStack>();
            Use(stack, "GrabAll");
            Assert.Equal(stack.GetComponent<GrabbableItem>(), Held);
            Assert.True(main.Grabber.IsStackableItemGrabbed);

            main.LookAt(Free);
            // With the whole stack in hand, GrabAll at a free spot puts one item down and keeps
            // the rest held.
            main.Tap("GrabAll");
            Assert.Equal(9, (int)stack.CurrentAmount);
            Assert.True(main.Grabber.IsItemGrabbed);
            // The single item's clone name starts with "Ajifry(", which the stack's own
            // "AjifryFrozenStack" name does not match.
            var single = Assert.Single(All<GrabbableItem>(), g => g.name.StartsWith("Ajifry("));
            Assert.True(Vector3.Distance(Free, single.transform.position) < 0.01f);
            Assert.False(single.isGrabbed);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void InteractOpensAndClosesADoorAndOpeningItAdvancesTheFirstTutorialStep()
        {
            Day();
            var door = GameMain.Item("Door", new Vector3(0f, 0.05f, 1.2f), typeof(ItemStatus), typeof(DoorInteractable)).GetComponent<DoorInteractable>();
            var col = door.GetComponentInChildren<BoxCollider>();
            // The door gets its collider, a 90 degree open angle, and the task id it sends.
            Engine.SetField(door, "doorCollider", col);
            Engine.SetField(door, "openAngle", new Vector3(0f, 90f, 0f));
            // Opening sends "open_door", which moves the tutorial from group 0 to 1.
            Engine.SetField(door, "sendTaskId", "open_door");
            var hinge = (Transform)Engine.GetField(door, "doorTf");
            var audio = (AudioSource)Engine.GetField(door, "doorAudioSource");
            var guideText = (TMPro.TextMeshProUGUI)Engine.GetField(main.Detail.GetComponent<KeyGuideUi>(), "interactGuideText");

            Use(door);
            // After 0.6 s the door has swung fully open.
            Engine.RunSeconds(0.6f);
            Assert.True(door.isOpen);
            Assert.Equal(90f, hinge.localEulerAngles.y, 1);
            // While open its collider is a trigger; once closed it is solid again.
            Assert.True(col.isTrigger);
            Assert.Equal("Close the door", guideText.text);
            Assert.Equal(1, Engine.GetField(tutorial, "currentGroupIndex"));

            main.Tap("Interact");
            Engine.RunSeconds(0.6f);
            Assert.Equal(0f, hinge.localEulerAngles.y, 1);
            Assert.False(col.isTrigger);
            // Each swing plays its own clip, open then close.
            Assert.Equal(new[] { "openSound", "closeSound" }, audio.playedClips.Select(c => c.name));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
