// Frozen stacks, the fryer (power, oil, dirt, the oil change with cans), trays, the charcoal
// grill and the waste bins, played through the player's interact and grabber.
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Build sets up the kitchen and stores its parts in these fields for each test. Every test
    /// calls it first and then acts only through taps, holds and pointing.
    /// </summary>
    public class FryGrillWasteTests : GameMainTest
    {
        FryerController fryer;
        ToolHolder holder;
        FriedFoodTray[] trays;
        KorokkeFrozenStack korokkeStack;
        SyakeFrozenStack syakeStack;
        FryingOilCan oilCan;
        UsedOilCan usedCan;
        GrillController grill;
        CharcoalBox charcoal;
        WasteBin waste;
        IndustrialWasteBox industrial;
        ToolMasu masu;

        static ToolData Tool(string name) => Resources.Load<ToolData>("Tool_" + name);

        /// <summary>
        /// This runs GameMain.Named on the object and returns its T component.
        /// </summary>
        static T Set<T>(GameObject go, string tool, string item) where T : Component => GameMain.Named(go, tool, item).GetComponent<T>();

        // A cooking area: the basket or the grate, a box whose top takes the pieces.
        static T Area<T>(string name, Vector3 top) where T : Component
        {
            // The box is 0.1 tall and centred 0.05 below top, so its upper face sits exactly at
            // top. Basket x 0.3 and the grate points x 0.25 and 0.47 all fall inside the 0.15 to
            // 0.55 span of an area centred at x 0.35.
            var go = new GameObject(name);
            go.transform.position = top - new Vector3(0f, 0.05f, 0f);
            go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.1f, 0.4f);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// These are the base scripts every tool gets; With appends an item's own scripts after
        /// them.
        /// </summary>
        static readonly Type[] Piece = { typeof(ItemStatus), typeof(GrabbableItem), typeof(ToolItemBase) };
        static Type[] With(params Type[] more) => Piece.Concat(more).ToArray();

        // A scene item with its texts, and its tool data when it is a tool.
        static T Make<T>(Vector3 at, string tool, string item, params Type[] more) where T : Component =>
            Set<T>(GameMain.Item(item, at, tool == null ? new[] { typeof(ItemStatus), typeof(T) } : With(more.Append(typeof(T)).ToArray())), tool, item);

        // The kitchen corner: the fryer with its basket and used-oil holder, a frozen croquette
        // stack, two trays, the oil cans, the grill with its charcoal box and a salmon stack, the
        // two bins and a masu, around the player at counter height.
        void Build()
        {
            // The prefabs are made before the scene starts, so the stacks and cans created in the
            // callback can point at them.
            var korokkePf = GameMain.Prefab("Prefabs/Tools/Korokke", With(typeof(KorokkeSingle), typeof(FryableItem)));
            Cookable(Set<FryableItem>(korokkePf, "Korokke", "korokke"), CookableItem.CookingType.Fry, "fry");
            var syakePf = GameMain.Prefab("Prefabs/Tools/SyakeKirimi", With(typeof(SyakeKirimi), typeof(GrillableItem)));
            Cookable(Set<GrillableItem>(syakePf, "SyakeKirimi", "syake_kirimi"), CookableItem.CookingType.Grill, "grill");
            var usedPf = GameMain.Prefab("Prefabs/Tools/UsedOilCan", With(typeof(UsedOilCan)));
            Set<UsedOilCan>(usedPf, "UsedOilCan", "used_oil_can");
            var trayStackPf = GameMain.Prefab("Prefabs/Tools/FriedFoodTrayStack", With(typeof(FriedFoodTrayStack)));
            Set<FriedFoodTrayStack>(trayStackPf, "FriedFoodTrayStack", "fried_food_tray_stack");

            main = GameMain.Start(() =>
            {
                // The fryer is not a tool, so Make gives it only ItemStatus and its own script.
                fryer = Make<FryerController>(new Vector3(0f, 0.8f, 1.3f), null, "fryer");
                Engine.SetField(fryer, "emptyOilSurfacePosition", new Vector3(0f, -0.1f, 0f));
                Engine.SetField(fryer, "fryingOilCanToolData", Tool("FryingOilCan"));
                Engine.SetField(fryer, "usedOilCanToolData", Tool("UsedOilCan"));
                var fryArea = Area<FryArea>("FryArea", new Vector3(0.35f, 0.8f, 1.3f));
                Engine.SetField(fryArea, "fryerController", fryer);
                Engine.SetField(fryArea, "cookingType", CookableItem.CookingType.Fry);

                // The holder accepts only the used-oil can's tool data. Its child box, made a
                // trigger, is where the can is placed, and the can is held at the holder's own
                // transform.
                var h = GameMain.Item("UsedOilHolder", new Vector3(0.8f, 0.5f, 1.3f));
                holder = h.AddComponent<ToolHolder>();
                holder.targetToolData = Tool("UsedOilCan");
                var spot = h.GetComponentInChildren<BoxCollider>();
                spot.isTrigger = true;
                Engine.SetField(holder, "targetCol", spot);
                Engine.SetField(holder, "holdPosTf", h.transform);
                Engine.SetField(fryer, "usedOilToolHolder", holder);

                korokkeStack = Make<KorokkeFrozenStack>(new Vector3(-0.6f, 0.8f, 1.3f), "KorokkeFrozenStack", "korokke_frozen_stack");
                // A tap on a stack takes a piece; the whole stack comes with GrabAll.
                GameMain.Stack(korokkeStack.gameObject, korokkePf);
                // Three trays are made: one beside the croquette stack and two on the left side.
                // Only the tray test uses the second and third.
                trays = new[] { Tray(new Vector3(-0.3f, 0.8f, 1.3f)), Tray(new Vector3(-1f, 0.8f, 0.9f)), Tray(new Vector3(-1f, 0.8f, 0.3f)) };
                // The new oil can and the used can start on the floor, at y 0.05.
                oilCan = Make<FryingOilCan>(new Vector3(1.2f, 0.05f, 1.3f), "FryingOilCan", "frying_oil_can");
                Engine.SetField(oilCan, "usedOilCanToolData", Tool("UsedOilCan"));
                usedCan = Make<UsedOilCan>(new Vector3(0.4f, 0.05f, 1f), "UsedOilCan", "used_oil_can");

                grill = Make<GrillController>(new Vector3(0f, 0.8f, -1.3f), null, "grill");
                Engine.SetField(grill, "fuelToolData", Tool("CharcoalBox"));
                // At 50 a second, a full load of 200 burns out in 4 seconds.
                Engine.SetField(grill, "maxFuelAmount", 200f);
                Engine.SetField(grill, "fuelConsumptionRate", 50f);
                Engine.SetField(grill, "addCharcoalSounds", new[] { Resources.Load<AudioClip>("Art/Sound/Charcoal") });
                var grillArea = Area<GrillArea>("GrillArea", new Vector3(0.35f, 0.8f, -1.3f));
                Engine.SetField(grillArea, "grillController", grill);
                charcoal = Make<CharcoalBox>(new Vector3(-0.4f, 0.8f, -1.3f), "CharcoalBox", "charcoal_box", typeof(SavableObject));
                // The box starts at 2500. The charcoal test expects two additions to take it to
                // 2300 and a third to be refused.
                charcoal.amount = 2500f;
                syakeStack = Make<SyakeFrozenStack>(new Vector3(-0.8f, 0.8f, -1.3f), "SyakeFrozenStack", "syake_frozen_stack");
                syakeStack.GetComponent<GrabbableItem>().enableGrab = false;
                // The salmon stack can't be grabbed whole, but tapping it hands out a grillable
                // salmon piece.
                Engine.SetField(syakeStack, "spawnItemPrefab", syakePf);

                waste = Make<WasteBin>(new Vector3(1.3f, 0.3f, 0f), null, "waste_bin");
                industrial = Make<IndustrialWasteBox>(new Vector3(-1.3f, 0.3f, 0f), null, "industrial_waste_box");
                masu = Set<ToolMasu>(GameMain.Item("Masu", new Vector3(1.2f, 0.8f, -0.6f), typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject), typeof(ToolMasu)), "Masu", "masu");
            });
            // This is assigned after GameMain.Start returns, and the tray test relies on it when
            // two empty trays are stacked.
            ResourceManager.Instance.friedFoodTrayStackPf = trayStackPf;
        }

        /// <summary>
        /// Best cook time is 3 seconds and maximum 6. The message keys take the kind as a suffix,
        /// for example msg.undercooked_fry.
        /// </summary>
        static void Cookable(CookableItem item, CookableItem.CookingType type, string kind)
        {
            Engine.SetField(item, "cookingType", type);
            Engine.SetField(item, "bestCookTime", 3f);
            Engine.SetField(item, "maxCookTime", 6f);
            Engine.SetField(item, "undercookedMsgKey", "msg.undercooked_" + kind);
            Engine.SetField(item, "overcookedMsgKey", "msg.overcooked_" + kind);
        }

        // A tray with two slots on its top and a thin surface that takes what is put on it.
        static FriedFoodTray Tray(Vector3 position)
        {
            // The tray's own box is a 0.03-thick base. A 0.01-thick surface above it, centred at
            // 0.035 (the height Top adds), takes what is put down. Both colliders are registered
            // with the grab script, and two slots at x -0.07 and 0.07 under the surface hold the
            // pieces.
            var tray = Make<FriedFoodTray>(position, "FriedFoodTray", "fried_food_tray");
            var go = tray.gameObject;
            var col = go.GetComponentInChildren<BoxCollider>();
            col.center = new Vector3(0f, 0.015f, 0f);
            col.size = new Vector3(0.3f, 0.03f, 0.2f);
            var surface = new GameObject("Surface") { layer = GameMain.ItemLayer };
            surface.transform.SetParent(go.transform, false);
            var box = surface.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.035f, 0f);
            box.size = new Vector3(0.3f, 0.01f, 0.2f);
            var toChild = surface.AddComponent<GrabbableItemToChild>();
            var grab = go.GetComponent<GrabbableItem>();
            Engine.SetField(toChild, "grabbableItem", grab);
            Engine.SetField(grab, "cols", new Collider[] { col, box });
            Engine.SetField(tray, "grabbableItemToChild", toChild);
            Engine.SetField(tray, "grabbableItemToChildCol", box);
            Engine.SetField(tray, "placePositionTfs", new[] { -0.07f, 0.07f }.Select(x =>
            {
                var slot = new GameObject("Slot").transform;
                slot.SetParent(surface.transform, false);
                slot.localPosition = new Vector3(x, 0.04f, 0f);
                return slot;
            }).ToArray());
            return tray;
        }

        static Vector3 Top(Component c) => c.transform.position + Vector3.up * 0.035f;
        /// <summary>
        /// The obscured value converts to a plain float for comparing.
        /// </summary>
        static float Rate(CookableItem piece) => Engine.GetField<ObscuredFloat>(piece, "currentCookRate");

        // The piece no longer cooks: its rate stays as it is for a while.
        static void Stopped(CookableItem piece)
        {
            // Half a second of running must leave the rate unchanged.
            float rate = Rate(piece);
            Engine.RunSeconds(0.5f);
            Assert.Equal(rate, Rate(piece));
        }

        // The cook rate in percent, as the piece's detail shows it when pointed at.
        int Percent(CookableItem piece)
        {
            main.LookAt(Top(piece));
            // The first run of digits in the shown text is taken as the percent. The whole text
            // must then equal the detail built from it, with the croquette key for fryable pieces
            // and the salmon key otherwise.
            int shown = int.Parse(System.Text.RegularExpressions.Regex.Match(Shown, @"\d+").Value);
            Assert.Equal(Detail(piece is FryableItem ? "korokke" : "syake_kirimi", shown), Shown);
            return shown;
        }

        // Points at the spot and presses Interact once.
        void TapAt(Vector3 point)
        {
            // With nothing in hand this acts on whatever is at the point, which is how the tests
            // take pieces, trays and cans.
            PutDown(point);
            Engine.Step();
        }

        // Does the act and checks the centre message it shows.
        void Says(string key, Action act)
        {
            // The centre text is cleared first so a message left from an earlier step can't pass
            // the check.
            GameMain.CenterMsgText.text = "";
            act();
            Assert.Equal(Text(key), CenterMsg);
        }

        /// <summary>
        /// These are points on the fry basket's area and on the grill grate's area.
        /// </summary>
        static readonly Vector3 Basket = new Vector3(0.3f, 0.8f, 1.3f);
        static readonly Vector3 Grate = new Vector3(0.25f, 0.8f, -1.3f);

        [Fact]
        public void ACroquetteFromTheFrozenStackFriesInTheFryerAndGoesOntoATray()
        {
            Build();
            // One tap takes a croquette from the stack, and the stack's detail reads 9.
            TapAt(Top(korokkeStack));
            Assert.Equal(Detail("korokke_frozen_stack", 9), Shown);
            var korokke = Held.GetComponent<FryableItem>();
            TapAt(Basket);
            TapAt(Top(fryer));
            Assert.Equal(Detail("fryer", 0f.ToString("P0"), "ON"), Shown);
            // After 3.2 seconds against a best time of 3, the croquette must read between 100 and
            // 119 percent and count as good.
            Engine.RunSeconds(3.2f);

            Assert.InRange(Percent(korokke), 100, 119);
            Assert.True(korokke.IsGoodCookRate);
            // The croquette ends up under the first tray, which is no longer empty, and once off
            // the basket it stops cooking.
            TapAt(Top(trays[0]));
            TapAt(Top(korokke));
            Assert.Same(trays[0].transform, korokke.transform.parent.parent);
            Assert.False(trays[0].IsEmpty);
            float dirt = fryer.OilDirtyness;
            Stopped(korokke);

            // The oil got dirtier only while the croquette fried (about 4 s at 0.002 a second);
            // the fryer stayed on, and the day counts its power.
            Assert.InRange(dirt, 0.0075f, 0.0085f);
            // The dirt did not change during the half second Stopped ran.
            Assert.Equal(dirt, (float)fryer.OilDirtyness);
            Assert.InRange((float)ActiveGameManager.Instance.electricUseTimeInDay, 4f, 5f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void APieceGoesBackRawButNotCookedAndCooksOnlyWhileTheFryerIsOn()
        {
            Build();
            var stack = korokkeStack;
            // A raw croquette taken and tapped back returns to the stack, which reads 10 again
            // with the hand empty.
            TapAt(Top(stack));
            TapAt(Top(stack));
            Assert.Null(Held);
            Assert.Equal(10, (int)stack.CurrentAmount);

            TapAt(Top(stack));
            var korokke = Held.GetComponent<FryableItem>();
            TapAt(Basket);
            TapAt(Top(fryer));
            // After 1.4 seconds the croquette still reports undercooked. Switching the fryer off
            // stops it cooking.
            Engine.RunSeconds(1.4f);
            Assert.Equal("msg.undercooked_fry", korokke.BadCookMsgKey);
            TapAt(Top(fryer));
            Stopped(korokke);

            // The fryer goes back on. The undercooked message clears after 1.3 seconds more and
            // turns to overcooked after a further second.
            TapAt(Top(fryer));
            Engine.RunSeconds(1.3f);
            Assert.Equal("", korokke.BadCookMsgKey);
            Engine.RunSeconds(1f);
            Assert.Equal("msg.overcooked_fry", korokke.BadCookMsgKey);
            Assert.InRange(Percent(korokke), 131, 149);

            // Taken out it stops; a cooked piece does not go back into the frozen stack.
            main.Tap("Interact");
            Stopped(korokke);
            // The cooked croquette stays in hand, and the stack keeps 9.
            Says("msg.cannot_return_cooked_item", () => TapAt(Top(stack)));
            Assert.Same(korokke.gameObject, Held.gameObject);
            Assert.Equal(9, (int)stack.CurrentAmount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TwoEmptyTraysStackButATrayWithFoodDoesNot()
        {
            Build();
            TapAt(Top(korokkeStack));
            var korokke = Held;
            // The croquette goes on the left half of the first tray. The held tray is then tried
            // on its right half.
            var side = new Vector3(0.1f, 0f, 0f);
            TapAt(Top(trays[0]) - side);
            Assert.False(trays[0].IsEmpty);
            Assert.Same(trays[0].transform, korokke.transform.parent.parent);

            TapAt(Top(trays[1]));
            Says("msg.tray_not_empty", () => TapAt(Top(trays[0]) + side));
            Assert.Same(trays[1].gameObject, Held.gameObject);
            // Two empty trays make one stack of 2, and both trays are removed.
            TapAt(Top(trays[2]));
            Assert.Null(Held);
            Assert.False(trays[1] || trays[2]);
            var pile = All<FriedFoodTrayStack>().Single();
            Assert.Equal(2, (int)pile.CurrentAmount);
            main.LookAt(Top(pile));
            Assert.Equal(Detail("fried_food_tray_stack", 2), Shown);

            // A tray put away and back still lets go of the piece taken off it.
            trays[0].gameObject.SetActive(false);
            trays[0].gameObject.SetActive(true);
            TapAt(Top(korokke));
            Assert.Same(korokke, Held);
            Assert.True(trays[0].IsEmpty);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheUsedOilCanInItsHolderTakesTheDrainedOilAndANewCanRefillsTheFryer()
        {
            Build();
            // Half-dirty oil makes the drained amount visible, and the detail reads 50% before the
            // drain.
            Engine.SetField(fryer, "oilDirtyness", (ObscuredFloat)0.5f);
            var hold = holder.transform.position + Vector3.up * 0.2f;

            // The new can is refused by the full fryer and the bin, and does not fit the holder.
            TapAt(Top(oilCan));
            Says("msg.oil_already_full", () => TapAt(Top(fryer)));
            Says("msg.used_oil_can_waste_to_outside", () => TapAt(Top(waste)));
            Assert.Same(oilCan.gameObject, Held.gameObject);
            // Set down at the holder, the new can leaves the hand, but the holder does not take
            // it.
            TapAt(hold);
            Assert.Null(Held);
            Assert.Null(holder.holdingToolItem);
            main.LookAt(Top(fryer));
            Says("msg.not_place_used_oil_can", () => main.Tap("SubInteract"));
            // Interact here switches the fryer on, and the detail then shows 50% and ON.
            main.Tap("Interact");
            Engine.Step();
            Assert.Equal(Detail("fryer", 0.5f.ToString("P0"), "ON"), Shown);

            TapAt(Top(oilCan));
            // The new can is put on the floor so the used can can be taken and set in the holder.
            TapAt(new Vector3(1f, 0.05f, 0.8f));
            TapAt(Top(usedCan));
            TapAt(hold);
            Assert.Same(usedCan.gameObject, holder.holdingToolItem.gameObject);
            main.LookAt(Top(fryer));
            // Draining into the held can empties and switches off the fryer. The can is filled and
            // can't be grabbed until a wait of up to 300 steps ends.
            main.Tap("SubInteract");
            Engine.Step();
            Assert.Equal(Detail("fryer", 0f.ToString("P0"), "OFF"), Shown);
            Assert.True(usedCan.isFull);
            Assert.False(usedCan.GetComponent<GrabbableItem>().enableGrab);
            Says("msg.oil_empty", () => main.Tap("Interact"));
            Assert.False(fryer.IsActive);
            Assert.True(Engine.RunUntil(() => usedCan.GetComponent<GrabbableItem>().enableGrab, 300));

            TapAt(Top(oilCan));
            // A new can poured into the empty fryer is used up, refills it and leaves an empty
            // used can in hand.
            TapAt(Top(fryer));
            Assert.False(oilCan);
            var newUsed = Held.GetComponent<UsedOilCan>();
            Assert.False(newUsed.isFull);
            Assert.True(Engine.GetField<ObscuredBool>(fryer, "oilFilled"));
            // The holder's can is already full, so a second drain is refused and the oil stays in
            // the fryer.
            Says("msg.used_oil_can_full", () => main.Tap("SubInteract"));
            Assert.True(Engine.GetField<ObscuredBool>(fryer, "oilFilled"));

            // The industrial waste box takes a full used can at a tap, an empty one on a hold.
            main.LookAt(Top(industrial));
            // A tap leaves the empty used can in hand; only a 0.8-second hold disposes of it. The
            // full can goes at a plain tap.
            main.Tap("Interact");
            Assert.True(newUsed);
            main.Hold("Interact", 0.8f);
            Assert.False(newUsed);
            TapAt(Top(usedCan));
            TapAt(Top(industrial));
            Assert.False(usedCan);
            Assert.Null(Held);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TooDirtyOilPowersTheFryerButFriesNothing()
        {
            Build();
            // Dirt at 1 is the too-dirty case. The fryer still switches on, but the basket refuses
            // the croquette with the same message and it does not cook.
            Engine.SetField(fryer, "oilDirtyness", (ObscuredFloat)1f);
            Says("msg.oil_too_dirty", () => TapAt(Top(fryer)));
            Assert.True(fryer.IsActive);
            TapAt(Top(korokkeStack));
            var korokke = Held.GetComponent<FryableItem>();
            Says("msg.oil_too_dirty", () => TapAt(Basket));
            Engine.RunSeconds(1f);
            Assert.False(korokke.IsCooked);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CharcoalFromTheBoxBurnsInTheGrillAndGrillsOnlyGrillableItems()
        {
            Build();
            // With no charcoal, the grill refuses to light and shows 0 and OFF.
            Says("msg.no_fuel", () => TapAt(Top(grill)));
            Assert.Equal(Detail("grill", 0, "OFF"), Shown);
            main.LookAt(Top(charcoal));
            // SubInteract opens the box, after which its sub-action key offers closing it.
            main.Tap("SubInteract");
            Assert.True(charcoal.isOpen);
            Assert.Equal("guide.box_close", charcoal.GetComponent<ItemStatus>().SubInteractKey);

            TapAt(Top(syakeStack));
            var syake = Held.GetComponent<GrillableItem>();
            TapAt(Grate);
            TapAt(Top(korokkeStack));
            var korokke = Held.GetComponent<FryableItem>();
            // A croquette is placed on the grate beside the salmon; grilling must not cook it.
            TapAt(Grate + new Vector3(0.22f, 0f, 0f));

            TapAt(Top(charcoal));
            // The box held at the grill adds charcoal twice, and the third try is refused. The box
            // drops from 2500 to 2300, and its detail shows that as 2.3.
            TapAt(Top(grill));
            TapAt(Top(grill));
            Says("msg.cant_add_more", () => TapAt(Top(grill)));
            Assert.Equal(2300f, (float)charcoal.amount);
            TapAt(new Vector3(-0.5f, 0.05f, -0.8f));
            main.LookAt(Top(charcoal));
            Assert.Equal(Detail("charcoal_box", 2.3f.ToString("F1")), Shown);

            TapAt(Top(grill));
            Assert.True(grill.IsActive);
            Engine.RunSeconds(2f);
            // After 2 seconds of burning the salmon reads between 60 and 79 percent, while the
            // croquette beside it stays uncooked.
            Assert.InRange(Percent(syake), 60, 79);
            Assert.False(korokke.IsCooked);

            // The fuel runs out after 4 s at 50 a second and the fire goes out.
            Assert.True(Engine.RunUntil(() => !grill.IsActive, 120));
            Assert.False(grill.HasFuel);
            Stopped(syake);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheWasteBinTakesPiecesAtATapStacksOnAHoldAndEmptiesTools()
        {
            Build();
            TapAt(Top(korokkeStack));
            var korokke = Held;
            // A single piece goes into the bin at a tap.
            TapAt(Top(waste));
            Assert.False(korokke);

            main.LookAt(Top(korokkeStack));
            main.Tap("GrabAll");
            // The whole stack stays at a tap and goes only on a 0.8-second hold.
            TapAt(Top(waste));
            Assert.True(korokkeStack);
            main.Hold("Interact", 0.8f);
            Assert.False(korokkeStack);

            // A new oil can goes to the industrial waste box, on a hold.
            TapAt(Top(oilCan));
            main.LookAt(Top(industrial));
            main.Hold("Interact", 0.8f);
            Assert.False(oilCan);

            // The bin keeps the masu's rice at a tap and empties it on a hold, and the masu itself
            // stays in hand.
            masu.FillRice();
            TapAt(Top(masu));
            TapAt(Top(waste));
            Assert.True(masu.HasRice);
            main.Hold("Interact", 0.8f);
            Assert.False(masu.HasRice);
            Assert.Same(masu.gameObject, Held.gameObject);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
