// Fillings from pieces, jars and metal trays, sesame salt, nori, soy sauce and grilled rice
// balls, on rice balls the mould has left on the table.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds a fresh table scene through Start, then plays it with the player helpers
    /// Use, GrabAll and PutDown and checks counts, shown models and messages. The constructor
    /// registers the tool prefabs first, so Put can copy them and the filling scripts can spawn
    /// pieces, trays and the grilled rice ball.
    /// </summary>
    public class FillingTests : GameMainTest
    {
        /// <summary>
        /// These are per-test counters that start at 0. Each Spot call moves slot right by 0.25
        /// from x -0.75, so the third item lands at -0.25. Each free put-down moves freeSlot left
        /// by 0.25 from x 1.25. The two rows stay apart only while the two counts together stay
        /// below 8, because n + m = 8 puts both at the same x.
        /// </summary>
        int slot, freeSlot;

        // The prefabs the scripts instantiate: pieces, trays, stacks and the grilled rice ball.
        public FillingTests()
        {
            // The plain prefabs are registered before the ones that point at them, so the later
            // Set calls can look them up with Pf.
            Prefab("MetalTray", typeof(MetalTray));
            Prefab("NoriSheet", typeof(NoriSheet));
            Prefab("UmePiece", typeof(UmePiece), typeof(IngredientPiece));
            Prefab("KonbuPiece", typeof(KonbuPiece), typeof(IngredientPiece));
            // The stacks get the single item they hand out. The tray stack is the shape the
            // metal-tray test expects when two empty trays meet.
            Set(Prefab("MetalTrayStack", typeof(MetalTrayStack)), "spawnItemPrefab", Pf("MetalTray"));
            Set(Prefab("NoriStack", typeof(NoriStack)), "spawnItemPrefab", Pf("NoriSheet"));
            // The grilled rice ball carries the YakiOnigiri order item. The soy sauce test checks
            // that the ball it makes reports that type.
            Set(Prefab("YakiOnigiri", typeof(GrillableItem), typeof(YakiOnigiriBase)), "orderMenuItem", Resources.Load<OrderMenuItem>("OrderMenu/YakiOnigiri"));
            // This builds one filled-tray prefab per filling. Mentaiko has no piece prefab, so its
            // tray spawns nothing and no piece receives its data. Every filled tray is replaced by
            // a plain MetalTray once it is emptied. The metal-tray test finds that plain tray in
            // hand after pouring out and after the waste bin.
            foreach (var (tray, piece) in new[] { ("Ume", "UmePiece"), ("Konbu", "KonbuPiece"), ("Mentaiko", null) })
            {
                var pf = Prefab("MetalTray" + tray, typeof(MetalTrayWithIngredients));
                Set(pf, "spawnItemPrefab", piece == null ? null : Pf(piece));
                Set(pf, "replaceItemPrefab", Pf("MetalTray"));
                var data = Resources.Load<TrayReadyItemData>("TrayItems/" + tray);
                Set(pf, "thisTrayItemData", data);
                // Each piece carries the same TrayReadyItemData asset as its tray.
                if (piece != null) Set(Pf(piece), "trayReadyItemData", data);
            }
        }

        // An item as a scene or prefab holds it (GameMain.Item's shape, with status, grab, save and
        // tool data); prefab references start empty for the builder to set.
        static GameObject Fill(GameObject root, string tool, Type[] scripts)
        {
            // Every item starts with status, grab and save scripts, followed by its own scripts in
            // the order given.
            var types = new[] { typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject) }.Concat(scripts);
            // ToolNormalItem is added only when none of the given scripts is ToolItemBase or
            // derives from it.
            if (!scripts.Any(typeof(ToolItemBase).IsAssignableFrom)) types = types.Append(typeof(ToolNormalItem));
            GameMain.Item(root, types.ToArray());
            foreach (var c in root.GetComponents<MonoBehaviour>())
            {
                // Each class level up to MonoBehaviour is walked with DeclaredOnly, because
                // GetFields on a derived type does not return the private fields of its base
                // classes. The name test is case-sensitive. spawnItemPrefab and yakiOnigiriPf are
                // cleared, but a GameObject field named prefab in lower case would be kept.
                for (var ty = c.GetType(); ty != typeof(MonoBehaviour); ty = ty.BaseType)
                    foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (f.FieldType == typeof(GameObject) && (f.Name.Contains("Pf") || f.Name.Contains("Prefab"))) f.SetValue(c, null);
            }
            var grab = root.GetComponent<GrabbableItem>();
            // Stacks and trays are taken whole with GrabAll.
            grab.enableGrabAll = root.GetComponent<IStackableItem>() != null;
            // The tool data asset name is "Tool_" plus the item name, for example Tool_MetalTray.
            // Ball sets its own ToolData fields from these same assets.
            Engine.SetField(root.GetComponent<ToolItemBase>(), "toolData", Resources.Load<ToolData>("Tool_" + tool));
            // A piece counts as stackable exactly when the item was given GrabAll.
            if (root.TryGetComponent<IngredientPiece>(out var piece)) piece.isStackable = grab.enableGrabAll;
            return root;
        }

        /// <summary>
        /// The prefab name is used twice: as the resource path under Prefabs/Tools and as the
        /// tool-data name Fill loads.
        /// </summary>
        static GameObject Prefab(string name, params Type[] scripts) => Engine.Prefab("Prefabs/Tools/" + name, root => Fill(root, name, scripts));

        static GameObject Pf(string name) => Engine.GetPrefab("Prefabs/Tools/" + name);


        // Sets a serialized field on whichever script of the object has it, as the inspector would.
        static void Set(GameObject go, string field, object value)
        {
            // Scripts are tried in component order, and the first one that takes the field wins,
            // so a later script with the same field is left unset. Only MissingFieldException is
            // swallowed; any other error from SetField passes straight out.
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
            // No script had the field, so this reports the object and the field name.
            throw new MissingFieldException(go.name, field);
        }

        // The next spot along the front of the table.
        Vector3 Spot() => new Vector3(-0.75f + 0.25f * slot++, 0.8f, 1f);

        // An item on the table: a copy of its prefab where there is one.
        GameObject Put(string tool, params Type[] scripts)
        {
            // Unity's null check on Pf decides which path runs. When a prefab is registered the
            // copy is used and the scripts argument is ignored; Put("NoriStack"), for example,
            // gets the prefab's stack with its sheet prefab. Otherwise a fresh object is built
            // with Fill, with prefab fields left empty.
            var go = Pf(tool) ? UnityEngine.Object.Instantiate(Pf(tool)) : Fill(new GameObject(tool), tool, scripts);
            go.transform.position = Spot();
            return go;
        }

        // A plain rice ball as the mould leaves it.
        GameObject Ball()
        {
            // Onigiri is never registered as a prefab, so each ball is built fresh with
            // BaseOnigiri.
            var go = Put("Onigiri", typeof(BaseOnigiri));
            // Fourteen ToolData fields are set, each named after its pair plus "ToolData", for
            // example umeWithTrayToolData from Tool_MetalTrayUme. These are the same assets Fill
            // gives the tools, so each held tool's data matches what the ball is set to look for.
            // Set throws if the ball lacks any of these fields.
            foreach (var (field, tool) in new[] { ("noriSheet", "NoriSheet"), ("noriStack", "NoriStack"), ("noriBag", "NoriBag"), ("sesamiSaltBottle", "SesamiSaltBottle"), ("umePiece", "UmePiece"), ("syakePiece", "SyakeKirimi"), ("mentaikoPiece", "MentaikoFillet"), ("ebiten", "Ebiten"), ("konbuPiece", "KonbuPiece"), ("soySaucePot", "SoySaucePot"), ("umeWithTray", "MetalTrayUme"), ("syakeWithTray", "MetalTraySyake"), ("mentaikoWithTray", "MetalTrayMentaiko"), ("konbuWithTray", "MetalTrayKonbu") })
                Set(go, field + "ToolData", Resources.Load<ToolData>("Tool_" + tool));
            // This is the grilled ball that soy sauce turns a plain ball into.
            Set(go, "yakiOnigiriPf", Pf("YakiOnigiri"));
            go.GetComponent<ItemStatus>().NameKey = "item.onigiri.name";
            return go;
        }

        /// <summary>
        /// The table's box is 3 wide and 0.8 tall, centred at y 0.4, so its top is at y 0.8, the
        /// height Spot and PutDown use. It spans x -1.5 to 1.5, which covers both rows of spots.
        /// The order manager and stack prefabs are in place before objects() adds the items.
        /// </summary>
        void Start(Action objects)
        {
            main = GameMain.Start(() =>
            {
                var table = new GameObject("Table");
                table.transform.position = new Vector3(0f, 0.4f, 1f);
                table.AddComponent<BoxCollider>().size = new Vector3(3f, 0.8f, 0.5f);
                var orders = Kit.Make<CustomerOrderManager>("CustomerOrderManager");
                Engine.SetField(orders, "masterMenuList", Resources.LoadAll<OrderMenuItem>("OrderMenu").ToList());
                // The stack prefabs are handed to ResourceManager inside the start callback,
                // before any item is made.
                ResourceManager.Instance.metalTrayStackPf = Pf("MetalTrayStack");
                ResourceManager.Instance.noriStackPf = Pf("NoriStack");
                objects();
            });
        }

        // Points at the stack and takes it whole.
        void GrabAll(GameObject target) => Use(target, "GrabAll");

        // Puts what is held down on a free spot at the right end of the table.
        void PutDown() => PutDown(new Vector3(1.25f - 0.25f * freeSlot++, 0.8f, 1f));

        /// <summary>
        /// Amount reads and sets the count of any stackable item: trays, stacks and bags.
        /// </summary>
        static int Amount(GameObject go) => go.GetComponent<IStackableItem>().CurrentAmount;

        static void Amount(GameObject go, int amount) => go.GetComponent<IStackableItem>().SetAmount(amount);

        /// <summary>
        /// This reads a private model field of the ball and checks only its own active flag, not
        /// whether its parents are active.
        /// </summary>
        static bool Shows(GameObject ball, string model) => Engine.GetField<GameObject>(ball.GetComponent<BaseOnigiri>(), model).activeSelf;

        /// <summary>
        /// The result is null while the ball has no order item, which is how the refusal test
        /// recognises a still-plain ball.
        /// </summary>
        static OnigiriType? Type(GameObject ball) => ball.GetComponent<BaseOnigiri>().orderMenuItem?.onigiriType;


        /// <summary>
        /// Cook writes the private cook rate and time directly. A rate of 1 stands for cooked and
        /// 0.5 for the undercooked tempura in the refusal test.
        /// </summary>
        static void Cook(GameObject go, float rate, float time = 1f)
        {
            Engine.SetField(go.GetComponent<CookableItem>(), "currentCookRate", rate);
            Engine.SetField(go.GetComponent<CookableItem>(), "currentCookTime", time);
        }

        [Fact]
        public void JarFillsATrayTheTrayFillsTheBallAndNoriCompletesIt()
        {
            // This is the ume chain: the jar is taken whole and turns the empty tray into a filled
            // tray. The filled tray hands out one piece, which fills the ball, and a nori sheet
            // finishes it.
            GameObject jar = null, tray = null, ball = null, nori = null;
            Start(() =>
            {
                jar = Put("UmeboshiJar", typeof(IngredientPiece), typeof(UmeboshiJar));
                Set(jar, "trayReadyItemData", Resources.Load<TrayReadyItemData>("TrayItems/Ume"));
                Set(jar, "spawnItemPrefab", Pf("UmePiece"));
                tray = Put("MetalTray");
                ball = Ball();
                nori = Put("NoriStack");
            });

            GrabAll(jar);
            Use(tray);
            // The empty tray is destroyed and replaced, and the test expects exactly one filled
            // tray holding 20 while the jar's count still reads 20.
            Assert.False(tray);
            var umeTray = All<MetalTrayWithIngredients>().Single();
            Assert.Equal(20, Amount(umeTray.gameObject));
            Assert.Equal(20, Amount(jar));
            PutDown();

            // Using the filled tray with an empty hand takes one piece, dropping the tray from 20
            // to 19.
            Use(umeTray.gameObject);
            Assert.Equal(19, Amount(umeTray.gameObject));
            var piece = Held;
            Assert.NotNull(piece.GetComponent<UmePiece>());
            Use(ball);
            Assert.False(piece);
            Assert.True(Shows(ball, "umeObj"));
            Assert.Equal(OnigiriType.Ume, Type(ball));
            // The message shown after filling begins with the localised menu name of the new type.
            Assert.StartsWith(Text("menu.onigiri_ume.name"), Shown);

            GrabAll(nori);
            Use(ball);
            Assert.True(ball.GetComponent<BaseOnigiri>().isComplete);
            Assert.True(Shows(ball, "normalOnigiriWithNori"));
            // After one sheet has been used on the ball, the nori stack reads 4.
            Assert.Equal(4, Amount(nori));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EachFillingShowsItsModelSetsItsItemAndTakesOneFromItsSource()
        {
            // Each case lists the tool, the scripts it needs when no prefab exists, the model
            // field expected to show, and the expected type. KonbuPiece and MetalTrayMentaiko have
            // prefabs, so their script lists are empty.
            var cases = new (string tool, Type[] scripts, string model, OnigiriType type)[]
            {
                ("SyakeKirimi", new[] { typeof(CookableItem), typeof(SyakeKirimi) }, "syakeObj", OnigiriType.Syake),
                ("KonbuPiece", new Type[0], "konbuObj", OnigiriType.Konbu),
                ("Ebiten", new[] { typeof(CookableItem), typeof(EbitenSingle) }, "ebitenObj", OnigiriType.Tenmusu),
                ("MetalTrayMentaiko", new Type[0], "mentaikoObj", OnigiriType.Mentaiko),
            };
            var pairs = new (GameObject ball, GameObject source)[cases.Length];
            Start(() =>
            {
                // Each ball and its source are made back to back, so they sit on neighbouring
                // spots.
                for (int i = 0; i < cases.Length; i++) pairs[i] = (Ball(), Put(cases[i].tool, cases[i].scripts));
            });
            // Only the tempura, case 2, is marked cooked. The salmon stays at its starting rate;
            // the refusal test shows a salmon cooked to rate 1 being sent to a tray instead.
            Cook(pairs[2].source, 1f);

            for (int i = 0; i < cases.Length; i++)
            {
                var (ball, source) = pairs[i];
                var tray = source.GetComponent<MetalTrayWithIngredients>();
                // Trays are taken whole with GrabAll and everything else with a plain Use, but
                // either way the source object itself must end up in hand.
                if (tray) GrabAll(source);
                else Use(source);
                Assert.Same(source, Held?.gameObject);
                Use(ball);
                Assert.True(Shows(ball, cases[i].model), cases[i].tool);
                // The expected order item is found by the enum name, for example
                // OrderMenu/OnigiriTenmusu for the tempura case.
                var item = Resources.Load<OrderMenuItem>("OrderMenu/Onigiri" + cases[i].type);
                Assert.Same(item, ball.GetComponent<BaseOnigiri>().orderMenuItem);
                Assert.StartsWith(Text(item.itemNameKey), Shown);
                // A tray source loses one portion and stays at 19, while a piece source is used
                // up. The tray is then put down on the right-hand row so the hand is free for the
                // next case.
                if (tray) Assert.Equal(19, Amount(source));
                else Assert.False(source);
                if (tray) PutDown();
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RefusalsLeaveTheBallAndTheHeldItemAsTheyWere()
        {
            // Two balls are used: one already counted as an ume ball, and one left plain. The
            // other items are each set into the state that should make them refuse.
            GameObject filled = null, plain = null, konbu = null, ebiten = null, syake = null, fillet = null, stack = null, shaker = null, pot = null;
            Start(() =>
            {
                filled = Ball();
                plain = Ball();
                konbu = Put("KonbuPiece");
                ebiten = Put("Ebiten", typeof(CookableItem), typeof(EbitenSingle));
                syake = Put("SyakeKirimi", typeof(CookableItem), typeof(SyakeKirimi));
                fillet = Put("MentaikoFillet", typeof(CookableItem), typeof(IngredientPiece), typeof(MentaikoFillet));
                stack = Put("MentaikoStack", typeof(IngredientPiece), typeof(MentaikoStack));
                shaker = Put("SesamiSaltBottle", typeof(ToolSesamiSalt));
                pot = Put("SoySaucePot", typeof(SoySaucePot));
            });
            // Only the order item is set on the filled ball; its ume model stays hidden. The
            // checks below therefore see only what a refused item would turn on.
            filled.GetComponent<BaseOnigiri>().orderMenuItem = Resources.Load<OrderMenuItem>("OrderMenu/OnigiriUme");
            Cook(ebiten, 0.5f);
            Cook(syake, 1f);
            Cook(fillet, 1f);
            Amount(stack, 5);
            // With its amount at 0 the shaker is empty, and the pot is never filled in this test.
            shaker.GetComponent<ToolSesamiSalt>().amount = 0;

            // A second filling, seasoning or soy sauce on a filled ball.
            foreach (var item in new[] { konbu, shaker, pot })
            {
                // The item's own position is kept so it goes back to its spot and does not use up
                // a free slot.
                var at = item.transform.position;
                Use(item);
                Use(filled);
                Assert.Same(item, Held?.gameObject);
                Assert.Equal(OnigiriType.Ume, Type(filled));
                // Both models are checked for every item in the loop, so a konbu or salt model
                // showing on the filled ball fails whichever item caused it.
                Assert.False(Shows(filled, "konbuObj") || Shows(filled, "sesamiSaltOnigiri"));
                PutDown(at);
            }
            // The pot's amount is still 0 after the loop.
            Assert.Equal(0, (int)pot.GetComponent<SoySaucePot>().amount);

            // Tempura not yet fried, grilled salmon and roe that go into a tray first, an empty
            // shaker and an empty pot.
            foreach (var (item, msg) in new[] { (ebiten, "msg.undercooked_grill"), (syake, "msg.into_ingredient_tray"), (fillet, "msg.into_ingredient_tray"), (shaker, "msg.no_amount"), (pot, "msg.no_amount") })
            {
                // Each refusal must show its own centre message, leave the item in hand, and keep
                // the plain ball without a type and with its plain model.
                var at = item.transform.position;
                Use(item);
                Use(plain);
                Assert.Equal(Text(msg), CenterMsg);
                Assert.Same(item, Held?.gameObject);
                Assert.Null(Type(plain));
                Assert.True(Shows(plain, "normalOnigiri"));
                PutDown(at);
            }

            // The plain ball held at the empty pot, and grilled roe back into its stack.
            var spot = plain.transform.position;
            // The reverse direction is checked here: the ball held at the empty pot is refused too
            // and stays in hand.
            Use(plain);
            Use(pot);
            Assert.Equal(Text("msg.no_amount"), CenterMsg);
            Assert.Same(plain, Held?.gameObject);
            PutDown(spot);
            // A cooked roe fillet tapped on its stack is refused, and the stack's count stays at
            // 5.
            Use(fillet);
            Use(stack);
            Assert.Equal(Text("msg.cannot_return_cooked_item"), CenterMsg);
            Assert.Same(fillet, Held?.gameObject);
            Assert.Equal(5, Amount(stack));
        }

        [Fact]
        public void SesameSaltSeasonsABallAndTheBagRefillsTheShaker()
        {
            GameObject ball = null, shaker = null, bag = null, nori = null;
            SesamiSaltToolTrigger trigger = null;
            Start(() =>
            {
                ball = Ball();
                shaker = Put("SesamiSaltBottle", typeof(ToolSesamiSalt));
                bag = Put("SesamiSaltBag", typeof(SesamiSaltBag));
                nori = Put("NoriSheet");
                // The trigger is a separate item pointing at the shaker. Holding the bag at it
                // refills the shaker without the shaker being held.
                trigger = GameMain.Item("ShakerTrigger", Spot(), typeof(ItemStatus), typeof(SesamiSaltToolTrigger)).GetComponent<SesamiSaltToolTrigger>();
                Set(trigger.gameObject, "toolSesamiSalt", shaker.GetComponent<ToolSesamiSalt>());
            });
            var salt = shaker.GetComponent<ToolSesamiSalt>();
            var at = shaker.transform.position;

            Use(shaker);
            Use(ball);
            // One seasoning takes the shaker from 10 to 9. The refills below show 10 is where it
            // reads full.
            Assert.Equal(9, salt.CurrentAmount);
            Assert.True(Shows(ball, "sesamiSaltOnigiri"));
            Assert.False(Shows(ball, "normalOnigiri"));
            Assert.Equal(OnigiriType.Gomashio, Type(ball));
            Assert.StartsWith(Text("menu.onigiri_gomashio.name"), Shown);

            // The shaker held at the bag, then the bag held at the shaker's trigger.
            Use(bag);
            // Holding the shaker at the bag tops it up by the one missing unit, taking the bag
            // from 30 to 29.
            Assert.Equal(10, salt.CurrentAmount);
            Assert.Equal(29, Amount(bag));
            // With the shaker full, the next use at the bag only shows the full message.
            Use(bag);
            Assert.Equal(Text("msg.is_full"), CenterMsg);
            PutDown(at);
            // With the shaker down at its spot and set to 4, the bag held at the trigger gives the
            // 6 missing units, taking the bag from 29 to 23.
            salt.amount = 4;
            GrabAll(bag);
            Use(trigger.gameObject);
            Assert.Equal(10, salt.CurrentAmount);
            Assert.Equal(23, Amount(bag));
            // A second interact at the full shaker is refused, and the bag's count stays the same.
            main.Tap("Interact");
            Assert.Equal(Text("msg.is_full"), CenterMsg);
            Assert.Equal(23, Amount(bag));
            PutDown();

            Use(nori);
            Use(ball);
            // Nori on the seasoned ball shows the seasoned model with nori, keeps the Gomashio
            // type and finishes the ball.
            Assert.True(Shows(ball, "sesamiSaltOnigiriWithNori"));
            Assert.Equal(OnigiriType.Gomashio, Type(ball));
            Assert.True(ball.GetComponent<BaseOnigiri>().isComplete);
        }

        [Fact]
        public void ABagRefilledFromAHeldBagGainsWhatTheHeldBagLosesAndTheHeldBagGoesOnlyWhenEmpty()
        {
            GameObject bag = null, held = null;
            Start(() =>
            {
                bag = Put("SesamiSaltBag", typeof(SesamiSaltBag));
                held = Put("SesamiSaltBag", typeof(SesamiSaltBag));
            });
            // The bag on the table starts at 25 and the held bag at 10.
            Amount(bag, 25);
            Amount(held, 10);

            GrabAll(held);
            Use(bag);
            // The table bag stops at 30, so only 5 of the held 10 move, and the held bag stays in
            // hand with 5.
            Assert.Equal(30, Amount(bag));
            Assert.True(held);
            Assert.Same(held, Held?.gameObject);
            Assert.Equal(5, Amount(held));

            main.Tap("Interact");
            // A full bag refuses the held one with the stack-full message and leaves both counts
            // alone.
            Assert.Equal(Text("msg.is_full_stack"), CenterMsg);
            Assert.Equal(5, Amount(held));
            // With room for 10 and only 5 held, all 5 move, taking the bag from 20 to 25. The
            // emptied held bag is removed and the hand is left empty.
            Amount(bag, 20);
            main.Tap("Interact");
            Assert.Equal(25, Amount(bag));
            Assert.False(held);
            Assert.Null(Held);
        }

        [Fact]
        public void NoriFromASheetOrABagCompletesAPlainBallAndAFinishedBallTakesNoMore()
        {
            GameObject sheetBall = null, bagBall = null, stack = null, bag = null;
            Start(() =>
            {
                sheetBall = Ball();
                bagBall = Ball();
                stack = Put("NoriStack");
                bag = Put("NoriBag", typeof(NoriBag));
            });

            // One tap on the stack hands out one sheet and leaves 4.
            Use(stack);
            Assert.Equal(4, Amount(stack));
            var sheet = Held;
            Assert.NotNull(sheet.GetComponent<NoriSheet>());
            Use(sheetBall);
            Assert.False(sheet);
            // The bag is taken whole and used on the second ball, taking it from 10 to 9. A second
            // use on the finished ball takes nothing more.
            GrabAll(bag);
            Use(bagBall);
            Assert.Equal(9, Amount(bag));
            Use(bagBall);
            Assert.Equal(9, Amount(bag));

            foreach (var ball in new[] { sheetBall, bagBall })
            {
                Assert.True(ball.GetComponent<BaseOnigiri>().isComplete);
                Assert.True(Shows(ball, "normalOnigiriWithNori"));
                Assert.False(Shows(ball, "normalOnigiri"));
                // Both ways of adding nori give the same result: a finished ball showing the nori
                // model with the Plain type.
                Assert.Equal(OnigiriType.Plain, Type(ball));
            }
            Assert.StartsWith(Text("menu.onigiri_plain.name"), Shown);
        }

        [Fact]
        public void MetalTraysFillFromAPieceGiveOneTakeMoreMergeAndStackWhenEmpty()
        {
            GameObject pieceA = null, pieceB = null, trayA = null, trayB = null, konbu = null, bin = null;
            Start(() =>
            {
                // The waste bin stands low at the left end. It is used only at the end, to empty a
                // held tray.
                bin = GameMain.Item("WasteBin", new Vector3(-1.3f, 0.05f, 0.3f), typeof(ItemStatus), typeof(WasteBin));
                pieceA = Put("KonbuPiece");
                pieceB = Put("KonbuPiece");
                trayA = Put("MetalTray");
                trayB = Put("MetalTray");
                konbu = Put("MetalTrayKonbu");
            });
            // The konbu tray starts at 15.
            Amount(konbu, 15);

            // A piece used on an empty tray destroys both and leaves a new filled tray holding 1.
            // A second piece on that tray raises it to 2.
            Use(pieceA);
            Use(trayA);
            Assert.False(pieceA);
            Assert.False(trayA);
            // The new filled tray is found as the one filled tray that is not the konbu tray.
            var filled = All<MetalTrayWithIngredients>().Single(t => t.gameObject != konbu).gameObject;
            Assert.Equal(1, Amount(filled));
            Use(pieceB);
            Use(filled);
            Assert.False(pieceB);
            Assert.Equal(2, Amount(filled));

            // The filled tray poured into the other leaves an empty tray in hand, which stacks on
            // the other empty tray.
            GrabAll(filled);
            Use(konbu);
            // Pouring the 2-portion tray into the 15-portion tray gives 17 and leaves the plain
            // tray the filled one is replaced by.
            Assert.Equal(17, Amount(konbu));
            Assert.NotNull(Held.GetComponent<MetalTray>());
            Use(trayB);
            Assert.Null(Held);
            Assert.False(trayB);
            // The plain tray held at the other empty tray merges both into one stack of 2, and the
            // hand is left empty.
            Assert.Equal(2, Amount(All<MetalTrayStack>().Single().gameObject));

            // Using the konbu tray with an empty hand takes one piece, dropping it from 17 to 16.
            Use(konbu);
            Assert.Equal(16, Amount(konbu));
            Assert.NotNull(Held.GetComponent<KonbuPiece>());

            // A hold at the waste bin empties a held tray into a plain empty tray, still in hand.
            PutDown();
            GrabAll(konbu);
            Look(bin);
            // The hold lasts 0.8 seconds. The whole filled tray goes, and its plain replacement
            // stays in hand.
            main.Hold("Interact", 0.8f);
            Assert.False(konbu);
            Assert.NotNull(Held.GetComponent<MetalTray>());
        }

        [Fact]
        public void SoySauceMakesGrilledRiceBallsThatCookOnTheGrill()
        {
            GameObject held = null, bottle = null, pot = null, ballA = null, ballB = null;
            GrillController grill = null;
            Start(() =>
            {
                held = Put("SoySauceBottle", typeof(SoySauceBottle));
                bottle = Put("SoySauceBottle", typeof(SoySauceBottle));
                pot = Put("SoySaucePot", typeof(SoySaucePot));
                ballA = Ball();
                ballB = Ball();
                grill = GameMain.Item("Grill", Spot(), typeof(ItemStatus), typeof(GrillController)).GetComponent<GrillController>();
                // The grill gets 100 fuel so it can be lit without charcoal. The grill area is a
                // thin box near the left end of the table, where the first grilled ball is put
                // down.
                Engine.SetField(grill, "currentFuelAmount", 100f);
                var area = new GameObject("GrillArea");
                area.transform.position = new Vector3(-1.25f, 0.825f, 1f);
                area.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.05f, 0.4f);
                Engine.SetField(area.AddComponent<GrillArea>(), "grillController", grill);
            });
            // The held bottle has 15 and the other bottle 40.
            held.GetComponent<SoySauceBottle>().amount = 15;
            bottle.GetComponent<SoySauceBottle>().amount = 40;

            // One bottle into the other, then into the pot.
            Use(held);
            Use(bottle);
            // The receiving bottle stops at 50, so 10 of the 15 move and 5 stay in the held
            // bottle.
            Assert.Equal(50, (int)bottle.GetComponent<SoySauceBottle>().amount);
            Assert.Equal(5, (int)held.GetComponent<SoySauceBottle>().amount);
            // All 5 remaining units go into the pot, leaving the held bottle at 0.
            Use(pot);
            Assert.Equal(5, (int)pot.GetComponent<SoySaucePot>().amount);
            Assert.Equal(0, (int)held.GetComponent<SoySauceBottle>().amount);
            PutDown();

            // The ball held at the pot, and the pot held at the ball.
            Use(ballA);
            // The ball is used up, and a grilled ball from the YakiOnigiri prefab is in hand
            // instead. The pot drops from 5 to 4.
            Use(pot);
            Assert.False(ballA);
            var yaki = Held.GetComponent<YakiOnigiriBase>();
            Assert.Equal(OnigiriType.YakiOnigiri, yaki.orderMenuItem.onigiriType);
            Assert.Equal(4, (int)pot.GetComponent<SoySaucePot>().amount);
            // Putting it down at this point drops it onto the grill area.
            PutDown(new Vector3(-1.25f, 0.85f, 1f));
            var at = ballB.transform.position;
            // With the pot held at the second ball, the grilled ball appears where the plain ball
            // stood and the pot drops from 4 to 3.
            Use(pot);
            Use(ballB);
            Assert.False(ballB);
            Assert.Equal(3, (int)pot.GetComponent<SoySaucePot>().amount);
            Assert.Equal(at, All<YakiOnigiriBase>().Single(y => y != yaki).transform.position);

            var cook = yaki.GetComponent<CookableItem>();
            Assert.False(cook.IsCooked);
            // The grill is lit by using it. After 10 seconds the ball on the area must be at a
            // good cook rate, with its status parameter between 95 and 130.
            Use(grill.gameObject);
            Assert.True(grill.IsActive);
            Engine.RunSeconds(10f);
            Assert.True(cook.IsGoodCookRate);
            Assert.InRange(int.Parse(yaki.GetComponent<ItemStatus>().Param1), 95, 130);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
