// Job 7: fillings from pieces, jars and metal trays, sesame salt, nori, soy sauce and grilled rice
// balls, on rice balls the mould has left on the table.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FillingTests : GameTest
    {
        GameMain main;
        int slot, freeSlot;

        // The prefabs the scripts instantiate: pieces, trays, stacks and the grilled rice ball.
        public FillingTests()
        {
            Prefab("MetalTray", typeof(MetalTray));
            Prefab("NoriSheet", typeof(NoriSheet));
            Prefab("UmePiece", typeof(UmePiece), typeof(IngredientPiece));
            Prefab("KonbuPiece", typeof(KonbuPiece), typeof(IngredientPiece));
            Set(Prefab("MetalTrayStack", typeof(MetalTrayStack)), "spawnItemPrefab", Pf("MetalTray"));
            Set(Prefab("NoriStack", typeof(NoriStack)), "spawnItemPrefab", Pf("NoriSheet"));
            Set(Prefab("YakiOnigiri", typeof(GrillableItem), typeof(YakiOnigiriBase)), "orderMenuItem", Data<OrderMenuItem>("OrderMenu/YakiOnigiri"));
            foreach (var (tray, piece) in new[] { ("Ume", "UmePiece"), ("Konbu", "KonbuPiece"), ("Mentaiko", null) })
            {
                var pf = Prefab("MetalTray" + tray, typeof(MetalTrayWithIngredients));
                Set(pf, "spawnItemPrefab", piece == null ? null : Pf(piece));
                Set(pf, "replaceItemPrefab", Pf("MetalTray"));
                var data = Data<TrayReadyItemData>("TrayItems/" + tray);
                Set(pf, "thisTrayItemData", data);
                if (piece != null) Set(Pf(piece), "trayReadyItemData", data);
            }
        }

        // An item as a scene or prefab holds it (GameMain.Item's shape, with status, grab, save and
        // tool data); prefab references start empty for the builder to set.
        static GameObject Fill(GameObject root, string tool, Type[] scripts)
        {
            root.layer = GameMain.ItemLayer;
            var col = new GameObject("Col") { layer = GameMain.ItemLayer };
            col.transform.SetParent(root.transform, false);
            var box = col.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.1f, 0f);
            box.size = Vector3.one * 0.2f;
            var mesh = col.AddComponent<MeshFilter>();
            mesh.sharedMesh = new Mesh { name = root.name, bounds = new Bounds(box.center, box.size) };
            var types = new[] { typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject) }.Concat(scripts);
            if (!scripts.Any(typeof(ToolItemBase).IsAssignableFrom)) types = types.Append(typeof(ToolNormalItem));
            foreach (var t in types)
            {
                var c = root.AddComponent(t);
                Engine.FillReferences(c);
                for (var ty = t; ty != typeof(MonoBehaviour); ty = ty.BaseType)
                    foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (f.FieldType == typeof(GameObject) && (f.Name.Contains("Pf") || f.Name.Contains("Prefab"))) f.SetValue(c, null);
            }
            var grab = root.GetComponent<GrabbableItem>();
            Engine.SetField(grab, "cols", new Collider[] { box });
            grab.meshFilters = new[] { mesh };
            // Stacks and trays are taken whole with GrabAll.
            grab.enableGrabAll = root.GetComponent<IStackableItem>() != null;
            Engine.SetField(root.GetComponent<ToolItemBase>(), "toolData", Data<ToolData>("Tool_" + tool));
            if (root.TryGetComponent<IngredientPiece>(out var piece)) piece.isStackable = grab.enableGrabAll;
            return root;
        }

        static GameObject Prefab(string name, params Type[] scripts) => Engine.Prefab("Prefabs/Tools/" + name, root => Fill(root, name, scripts));

        static GameObject Pf(string name) => Engine.GetPrefab("Prefabs/Tools/" + name);

        static T Data<T>(string path) where T : UnityEngine.Object => Resources.Load<T>(path);

        // Sets a serialized field on whichever script of the object has it, as the inspector would.
        static void Set(GameObject go, string field, object value)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                try
                {
                    Engine.SetField(c, field, value);
                    return;
                }
                catch (MissingFieldException)
                {
                }
            }
            throw new MissingFieldException(go.name, field);
        }

        // The next spot along the front of the table.
        Vector3 Spot() => new Vector3(-0.75f + 0.25f * slot++, 0.8f, 1f);

        GameObject Put(string tool, params Type[] scripts)
        {
            var go = Fill(new GameObject(tool), tool, scripts);
            go.transform.position = Spot();
            return go;
        }

        // A plain rice ball as the mould leaves it.
        GameObject Ball()
        {
            var go = Put("Onigiri", typeof(BaseOnigiri));
            foreach (var (field, tool) in new[] { ("noriSheet", "NoriSheet"), ("noriStack", "NoriStack"), ("noriBag", "NoriBag"), ("sesamiSaltBottle", "SesamiSaltBottle"), ("umePiece", "UmePiece"), ("syakePiece", "SyakeKirimi"), ("mentaikoPiece", "MentaikoFillet"), ("ebiten", "Ebiten"), ("konbuPiece", "KonbuPiece"), ("soySaucePot", "SoySaucePot"), ("umeWithTray", "MetalTrayUme"), ("syakeWithTray", "MetalTraySyake"), ("mentaikoWithTray", "MetalTrayMentaiko"), ("konbuWithTray", "MetalTrayKonbu") })
                Set(go, field + "ToolData", Data<ToolData>("Tool_" + tool));
            Set(go, "yakiOnigiriPf", Pf("YakiOnigiri"));
            go.GetComponent<ItemStatus>().NameKey = "item.onigiri.name";
            return go;
        }

        void Start(Action objects)
        {
            main = GameMain.Start(() =>
            {
                var table = new GameObject("Table");
                table.transform.position = new Vector3(0f, 0.4f, 1f);
                table.AddComponent<BoxCollider>().size = new Vector3(3f, 0.8f, 0.5f);
                var orders = Kit.Make<CustomerOrderManager>("CustomerOrderManager");
                Engine.SetField(orders, "masterMenuList", Resources.LoadAll<OrderMenuItem>("OrderMenu").ToList());
                ResourceManager.Instance.metalTrayStackPf = Pf("MetalTrayStack");
                ResourceManager.Instance.noriStackPf = Pf("NoriStack");
                objects();
            });
        }

        void Look(GameObject target) => main.LookAt(target.transform.position + Vector3.up * 0.1f);

        // Points at the target and presses Interact once.
        void Use(GameObject target)
        {
            Look(target);
            main.Tap("Interact");
        }

        void GrabAll(GameObject target)
        {
            Look(target);
            main.Tap("GrabAll");
        }

        // Puts what is held down where it is told, or on a free spot at the right end of the table.
        void PutDown(Vector3? at = null)
        {
            main.LookAt(at ?? new Vector3(1.25f - 0.25f * freeSlot++, 0.8f, 1f));
            main.Tap("Interact");
        }

        GameObject Held => main.Grabber.grabbedItem?.gameObject;

        static string Text(string key) => ResourceManager.Instance.localizeData.GetLocalizedText(key);

        string Shown => Engine.GetField<TextMeshProUGUI>(main.Detail, "itemStatusText").text;

        static string CenterMsg => Engine.GetField<TextMeshProUGUI>(Engine.GetField(DialogManager.Instance, "centerMsgText"), "msgText").text;

        static int Amount(GameObject go) => go.GetComponent<IStackableItem>().CurrentAmount;

        static void Amount(GameObject go, int amount) => go.GetComponent<IStackableItem>().SetAmount(amount);

        static bool Shows(GameObject ball, string model) => Engine.GetField<GameObject>(ball.GetComponent<BaseOnigiri>(), model).activeSelf;

        static OnigiriType? Type(GameObject ball) => ball.GetComponent<BaseOnigiri>().orderMenuItem?.onigiriType;

        static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None).Single();

        static void Cook(GameObject go, float rate, float time = 1f)
        {
            Engine.SetField(go.GetComponent<CookableItem>(), "currentCookRate", rate);
            Engine.SetField(go.GetComponent<CookableItem>(), "currentCookTime", time);
        }

        [Fact]
        public void JarFillsATrayTheTrayFillsTheBallAndNoriCompletesIt()
        {
            GameObject jar = null, tray = null, ball = null, nori = null;
            Start(() =>
            {
                jar = Put("UmeboshiJar", typeof(IngredientPiece), typeof(UmeboshiJar));
                Set(jar, "trayReadyItemData", Data<TrayReadyItemData>("TrayItems/Ume"));
                Set(jar, "spawnItemPrefab", Pf("UmePiece"));
                tray = Put("MetalTray", typeof(MetalTray));
                ball = Ball();
                nori = Put("NoriStack", typeof(NoriStack));
            });

            GrabAll(jar);
            Use(tray);
            Assert.False(tray);
            var umeTray = One<MetalTrayWithIngredients>();
            Assert.Equal(20, Amount(umeTray.gameObject));
            Assert.Equal(20, Amount(jar));
            PutDown();
            Assert.Null(Held);

            Use(umeTray.gameObject);
            Assert.Equal(19, Amount(umeTray.gameObject));
            var piece = Held;
            Assert.NotNull(piece.GetComponent<UmePiece>());
            Use(ball);
            Assert.False(piece);
            Assert.True(Shows(ball, "umeObj"));
            Assert.Equal(OnigiriType.Ume, Type(ball));
            Assert.StartsWith(Text("menu.onigiri_ume.name"), Shown);

            GrabAll(nori);
            Use(ball);
            Assert.True(ball.GetComponent<BaseOnigiri>().isComplete);
            Assert.True(Shows(ball, "normalOnigiriWithNori"));
            Assert.Equal(OnigiriType.Ume, Type(ball));
            Assert.Equal(4, Amount(nori));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EachFillingShowsItsModelSetsItsItemAndTakesOneFromItsSource()
        {
            var cases = new (string tool, Type[] scripts, string model, OnigiriType type)[]
            {
                ("SyakeKirimi", new[] { typeof(CookableItem), typeof(SyakeKirimi) }, "syakeObj", OnigiriType.Syake),
                ("KonbuPiece", new[] { typeof(KonbuPiece), typeof(IngredientPiece) }, "konbuObj", OnigiriType.Konbu),
                ("Ebiten", new[] { typeof(CookableItem), typeof(EbitenSingle) }, "ebitenObj", OnigiriType.Tenmusu),
                ("MetalTrayMentaiko", new[] { typeof(MetalTrayWithIngredients) }, "mentaikoObj", OnigiriType.Mentaiko),
            };
            var pairs = new (GameObject ball, GameObject source)[cases.Length];
            Start(() =>
            {
                for (int i = 0; i < cases.Length; i++) pairs[i] = (Ball(), Put(cases[i].tool, cases[i].scripts));
            });
            Cook(pairs[2].source, 1f);

            for (int i = 0; i < cases.Length; i++)
            {
                var (ball, source) = pairs[i];
                var tray = source.GetComponent<MetalTrayWithIngredients>();
                if (tray) GrabAll(source);
                else Use(source);
                Assert.Same(source, Held);
                Use(ball);
                Assert.True(Shows(ball, cases[i].model), cases[i].tool);
                Assert.Equal(cases[i].type, Type(ball));
                var item = Data<OrderMenuItem>("OrderMenu/Onigiri" + cases[i].type);
                Assert.Same(item, ball.GetComponent<BaseOnigiri>().orderMenuItem);
                Assert.StartsWith(Text(item.itemNameKey), Shown);
                if (tray) Assert.Equal(19, Amount(source));
                else Assert.False(source);
                if (tray) PutDown();
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RefusalsLeaveTheBallAndTheHeldItemAsTheyWere()
        {
            GameObject filled = null, plain = null, konbu = null, ebiten = null, syake = null, fillet = null, stack = null, shaker = null, pot = null;
            Start(() =>
            {
                filled = Ball();
                plain = Ball();
                konbu = Put("KonbuPiece", typeof(KonbuPiece), typeof(IngredientPiece));
                ebiten = Put("Ebiten", typeof(CookableItem), typeof(EbitenSingle));
                syake = Put("SyakeKirimi", typeof(CookableItem), typeof(SyakeKirimi));
                fillet = Put("MentaikoFillet", typeof(CookableItem), typeof(IngredientPiece), typeof(MentaikoFillet));
                stack = Put("MentaikoStack", typeof(IngredientPiece), typeof(MentaikoStack));
                shaker = Put("SesamiSaltBottle", typeof(ToolSesamiSalt));
                pot = Put("SoySaucePot", typeof(SoySaucePot));
            });
            filled.GetComponent<BaseOnigiri>().orderMenuItem = Data<OrderMenuItem>("OrderMenu/OnigiriUme");
            Cook(ebiten, 0.5f);
            Cook(syake, 1f);
            Cook(fillet, 1f);
            Amount(stack, 5);
            shaker.GetComponent<ToolSesamiSalt>().amount = 0;

            // A second filling, seasoning or soy sauce on a filled ball.
            foreach (var item in new[] { konbu, shaker, pot })
            {
                var at = item.transform.position;
                Use(item);
                Use(filled);
                Assert.Same(item, Held);
                Assert.Equal(OnigiriType.Ume, Type(filled));
                Assert.False(Shows(filled, "konbuObj") || Shows(filled, "sesamiSaltOnigiri"));
                PutDown(at);
            }
            Assert.Equal(0, (int)pot.GetComponent<SoySaucePot>().amount);

            // Tempura not yet fried, grilled salmon and roe that go into a tray first, an empty
            // shaker and an empty pot.
            foreach (var (item, msg) in new[] { (ebiten, "msg.undercooked_grill"), (syake, "msg.into_ingredient_tray"), (fillet, "msg.into_ingredient_tray"), (shaker, "msg.no_amount"), (pot, "msg.no_amount") })
            {
                var at = item.transform.position;
                Use(item);
                Use(plain);
                Assert.Equal(Text(msg), CenterMsg);
                Assert.Same(item, Held);
                Assert.Null(Type(plain));
                Assert.True(Shows(plain, "normalOnigiri"));
                PutDown(at);
            }

            // The plain ball held at the empty pot, and grilled roe back into its stack.
            var spot = plain.transform.position;
            Use(plain);
            Use(pot);
            Assert.Equal(Text("msg.no_amount"), CenterMsg);
            Assert.Same(plain, Held);
            PutDown(spot);
            Use(fillet);
            Use(stack);
            Assert.Equal(Text("msg.cannot_return_cooked_item"), CenterMsg);
            Assert.Same(fillet, Held);
            Assert.Equal(5, Amount(stack));
        }
    }
}
