// Packing. Finished rice balls and fried pieces go into packs, lids close with their label,
// drinks go into cases, and closed packs and drinks go into paper bags; empties stack.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every test builds its scene through Start, then drives the player with Use, Sub and Put and
    /// checks what is held, the centre message and the items' own fields. All six tests end by
    /// requiring that Engine.Exceptions stayed empty, so an exception logged anywhere fails the
    /// test even when every other assertion holds.
    /// </summary>
    public class PackingTests : GameMainTest
    {
        // The shelf the items stand on, in front of the player. The stand-in's rays meet a box's
        // axis-aligned bounds, which grow as the view tilts: looking steeply down, the ray would
        // meet the bounds of the item in hand, which it passes above.
        const float Top = 1.1f;

        /// <summary>
        /// Loads the menu asset from Resources/OrderMenu by name. The tests compare its
        /// packLabelName and labelColor with what a pack shows, so the items and the checks must
        /// use this same asset.
        /// </summary>
        static OrderMenuItem Menu(string name) => Resources.Load<OrderMenuItem>("OrderMenu/" + name);
        /// <summary>
        /// Every item stands at the shelf height Top. z defaults to 1.2, the table's centre depth;
        /// the bag test puts a second row at 1.5, which still lies on the table's 0.8 to 1.6 depth.
        /// </summary>
        static Vector3 At(float x, float z = 1.2f) => new Vector3(x, Top, z);

        // An item as its prefab holds it: status with its name, grabbable, savable and tool data.
        static GameObject Make(string tool, Vector3 pos, string key, params Type[] scripts)
            => GameMain.Named(GameMain.Item(tool, pos, new[] { typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject), typeof(OrderMenuItemHolder), typeof(ToolNormalItem) }.Concat(scripts).ToArray()), tool, key);

        // A prefab made as Make makes an item, outside the scene.
        static GameObject Prefab(Func<GameObject> make)
        {
            // Each prefab gets its own path from a new Guid, so repeated calls in one test never
            // reuse a path. pf is filled by the callback, so the returned object is whatever make
            // built inside it.
            GameObject pf = null;
            Engine.Prefab("Prefabs/Tests/" + Guid.NewGuid(), _ => pf = make());
            return pf;
        }

        /// <summary>
        /// The stack carries component T, and single is handed to GameMain.Stack as the one-item
        /// prefab the stack deals with.
        /// </summary>
        static T Stack<T>(string tool, Vector3 pos, string key, GameObject single) where T : Component
            => GameMain.Stack(Make(tool, pos, key, typeof(T)), single).GetComponent<T>();

        static OnigiriPack Pack(Vector3 pos)
        {
            var pack = Make("OnigiriPack", pos, "onigiri_pack", typeof(OnigiriPack)).GetComponent<OnigiriPack>();
            // The GrabbableItem's sub-interact event is wired to ToggleLid as a persistent
            // listener. The lid checks, whether through Sub or a SubInteract tap, rely on this
            // wiring to change isClose.
            Engine.GetField<UnityEvent>(pack.GetComponent<GrabbableItem>(), "onSubInteractAction").AddPersistentListener(pack, "ToggleLid");
            return pack;
        }

        static SideMenuPack SidePack(Vector3 pos) => Make("SideMenuPack", pos, "sidemenu_pack", typeof(SideMenuPack)).GetComponent<SideMenuPack>();

        static BaseOnigiri RiceBall(Vector3 pos, bool complete = true)
        {
            // Every ball is an OnigiriUme. complete = false gives the unfinished ball, which packs
            // refuse with msg.onigiri_not_complete.
            var ball = Make("Onigiri", pos, "onigiri", typeof(BaseOnigiri)).GetComponent<BaseOnigiri>();
            ball.isComplete = complete;
            ball.orderMenuItem = Menu("OnigiriUme");
            return ball;
        }

        // A cooked piece taken off the grill or out of the fryer at the rate given.
        static T Cooked<T>(string tool, Vector3 pos, string menu, float rate, Type cook, string msg) where T : Component
        {
            // The status key is the menu name in lower case, so "YakiOnigiri" gives "yakionigiri"
            // and "Korokke" gives "korokke". The cooking component (GrillableItem or FryableItem)
            // is added before T.
            var go = Make(tool, pos, menu.ToLowerInvariant(), cook, typeof(T));
            var item = go.GetComponent<CookableItem>();
            // Cook time is ten times the rate: rate 0.5 gives 5 and 1.1 gives 11. The asserted
            // messages show how the rates are judged: 0.5 is refused as undercooked, 1.6 as
            // overcooked, and 1 and 1.1 are accepted.
            Engine.SetField(item, "currentCookTime", 10f * rate);
            Engine.SetField(item, "currentCookRate", rate);
            // The message keys are built from msg, so "grill" gives msg.undercooked_grill, the
            // text the raw grilled ball shows when refused.
            Engine.SetField(item, "undercookedMsgKey", "msg.undercooked_" + msg);
            Engine.SetField(item, "overcookedMsgKey", "msg.overcooked_" + msg);
            Engine.SetField(go.GetComponent<T>(), "orderMenuItem", Menu(menu));
            return go.GetComponent<T>();
        }

        /// <summary>
        /// menu serves as tool name, status key and menu asset at once, so passing "Ebiten" makes a
        /// fried piece of a different kind from Korokke.
        /// </summary>
        static SideMenu Korokke(Vector3 pos, float rate = 1f, string menu = "Korokke") => Cooked<SideMenu>(menu, pos, menu, rate, typeof(FryableItem), "fry");

        static PaperBag Bag(Vector3 pos)
        {
            return Make("PaperBag", pos, "paper_bag", typeof(PaperBag)).GetComponent<PaperBag>();
        }

        static DrinkBottle Bottle(Vector3 pos, string drink = "GreenTea", string key = "green_tea")
        {
            // The defaults give the tool name GreenTeaBottle and the key green_tea_bottle.
            // menuItem is set after Make, so the bag can name the drink; the bag test later clears
            // it to null.
            var go = Make(drink + "Bottle", pos, key + "_bottle", typeof(DrinkBottle));
            go.GetComponent<OrderMenuItemHolder>().menuItem = Menu(drink);
            return go.GetComponent<DrinkBottle>();
        }

        /// <summary>
        /// Filled by Prefabs. Case reads bottlePf and emptyPf, and EmptyCase reads casePf, so they
        /// must be set before those builders run.
        /// </summary>
        GameObject bottlePf, casePf, emptyPf;

        // The prefabs the game spawns: stacks of empties, and drink cases and their bottles.
        void Prefabs()
        {
            var rm = ResourceManager.Instance;
            // Each stack prefab nests a prefab of one item, and the empty pack or bag stacks made
            // in the tests come from these.
            rm.packageStackPf = Prefab(() => Stack<PackageStack>("PackageStack", default, "onigiri_pack_stack", Prefab(() => Pack(default).gameObject)).gameObject);
            rm.sidemenuPackStackPf = Prefab(() => Stack<SideMenuPackStack>("SideMenuPackStack", default, "sidemenu_pack_stack", Prefab(() => SidePack(default).gameObject)).gameObject);
            rm.paperBagStackPf = Prefab(() => Stack<PaperBagStack>("PaperBagStack", default, "paper_bag_stack", Prefab(() => Bag(default).gameObject)).gameObject);
            // Order matters. bottlePf comes first because Case stacks it. emptyPf comes before
            // casePf because Case stores emptyPf as its replacement. EmptyCase(emptyPf) runs last
            // because it stores casePf, so the empty and full case prefabs end up naming each
            // other.
            bottlePf = Prefab(() => Bottle(default).gameObject);
            emptyPf = Prefab(() => Make("DrinkCaseEmpty", default, "drink_case_empty", typeof(DrinkCase)));
            casePf = Prefab(() => Case(default).gameObject);
            EmptyCase(emptyPf);
        }

        // A case of green tea, which gives its bottles out and becomes an empty case.
        DrinkCaseWithBottle Case(Vector3 pos)
        {
            // The case hands out copies of bottlePf. Once its last bottle is taken, it becomes a
            // copy of emptyPf: the bottle test sees the case destroyed and one empty DrinkCase
            // left.
            var c = Stack<DrinkCaseWithBottle>("GreenTeaCase", pos, "green_tea_case", bottlePf);
            Engine.SetField(c, "targetDrinkBottle", Resources.Load<ToolData>("Tool_GreenTeaBottle"));
            Engine.SetField(c, "replaceItemPrefab", emptyPf);
            return c;
        }

        // An empty case that takes green tea bottles.
        DrinkCase EmptyCase(GameObject go)
        {
            // The single definition maps the green tea bottle to casePf. Putting that bottle into
            // the empty case replaces it with a full-case copy holding one bottle.
            var def = new DrinkCase.BottleCaseDefItem { drinkBottleToolData = Resources.Load<ToolData>("Tool_GreenTeaBottle"), drinkCasePrefab = casePf };
            Engine.SetField(go.GetComponent<DrinkCase>(), "bottleCaseDefItems", new List<DrinkCase.BottleCaseDefItem> { def });
            return go.GetComponent<DrinkCase>();
        }

        // The scene's table, then the test's objects.
        void Start(Action objects)
        {
            main = GameMain.Start(() =>
            {
                var table = new GameObject("Table");
                // The table is centred at Top / 2 with height Top, so its top face is exactly Top,
                // where At places items. Its 3 by 0.8 size covers x from -1.5 to 1.5 and z from
                // 0.8 to 1.6.
                table.transform.position = new Vector3(0f, Top / 2f, 1.2f);
                table.AddComponent<BoxCollider>().size = new Vector3(3f, Top, 0.8f);
                // Runs inside GameMain.Start's setup callback after the table exists. Prefabs,
                // when a test calls it, therefore runs there too, before the items that use its
                // fields.
                objects();
            });
        }

        // Puts the held item down on the table.
        void Put(float x) => PutDown(At(x));

        /// <summary>
        /// Calls the SubInteract action on c. For packs this toggles the lid, and for a bag it
        /// takes its last item back out.
        /// </summary>
        void Sub(Component c) => Use(c, "SubInteract");

        // The centre message last shown, cleared for the next check.
        string Msg()
        {
            var text = GameMain.CenterMsgText;
            string shown = text.text;
            // Clearing the text means the next Msg call cannot return an earlier message again.
            text.text = "";
            return shown;
        }

        [Fact]
        public void RiceBallIsPackedClosedWithItsLabelAndBaggedThenTakenOut()
        {
            BaseOnigiri ball = null;
            OnigiriPack pack = null;
            PaperBag bag = null;
            Start(() =>
            {
                ball = RiceBall(At(-0.3f));
                pack = Pack(At(0f));
                bag = Bag(At(0.3f));
            });

            // Pick the ball up, then use it on the empty pack. The ball goes in and the hand is
            // left empty.
            Use(ball);
            Assert.Equal(ball.GetComponent<GrabbableItem>(), Held);
            Use(pack);
            Engine.Step();
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not. The Step before it lets the destruction take effect.
            Assert.True(ball == null);
            Assert.Null(Held);
            Assert.True(Engine.GetField<GameObject>(pack, "normalOnigiriObj").activeSelf);
            // The look-at text is the pack's name on one line and its detail on the next, with the
            // packed menu name in place of {0}.
            Assert.Equal(Text("item.onigiri_pack.name") + Environment.NewLine + string.Format(Text("tool.onigiri_pack.detail"), Text("menu.onigiri_ume.name")), Shown);

            // Closing a filled pack shows the menu's label and colour. It clears SubInteractKey,
            // so the lid stays shut, and records one achievement named after the menu.
            main.Tap("SubInteract");
            Assert.True(pack.isClose);
            Assert.Equal(Menu("OnigiriUme").packLabelName, Text(pack, "nameLabelText"));
            var block = new MaterialPropertyBlock();
            Engine.GetField<MeshRenderer>(pack, "packNameRenderer").GetPropertyBlock(block);
            Assert.Equal(Menu("OnigiriUme").labelColor, block.GetColor("_BaseColor"));
            Assert.Equal("", pack.GetComponent<ItemStatus>().SubInteractKey);
            Assert.Equal(new[] { "pack_onigiri_ume" }, GameMain.Achievements);

            Use(pack);
            Assert.Equal(pack.GetComponent<GrabbableItem>(), Held);
            // With the closed pack in hand, the bag takes it. The pack is hidden rather than
            // destroyed, and its menu item is listed.
            Use(bag);
            Assert.Null(Held);
            Assert.Equal(new[] { Menu("OnigiriUme") }, bag.GetOrderMenuItemsInBag());
            Assert.False(pack.gameObject.activeSelf);
            Assert.Contains(Text("menu.onigiri_ume.name"), Shown);

            // With an empty hand, Sub on the bag returns the pack to the hand, shows it again and
            // leaves the bag empty.
            Sub(bag);
            Assert.Equal(pack.GetComponent<GrabbableItem>(), Held);
            Assert.True(pack.gameObject.activeSelf);
            Assert.Empty(bag.inBagItems);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RiceBallPackRefusesClosedUnfinishedAndBadlyGrilledBallsAndStaysShutOnceFilled()
        {
            OnigiriPack pack = null, other = null;
            BaseOnigiri unfinished = null;
            YakiOnigiriBase good = null, raw = null;
            Start(() =>
            {
                pack = Pack(At(-0.6f));
                good = Cooked<YakiOnigiriBase>("YakiOnigiri", At(-0.3f), "YakiOnigiri", 1.1f, typeof(GrillableItem), "grill");
                raw = Cooked<YakiOnigiriBase>("YakiOnigiri", At(0f), "YakiOnigiri", 0.5f, typeof(GrillableItem), "grill");
                unfinished = RiceBall(At(0.3f), false);
                other = Pack(At(0.6f));
            });

            // An empty pack closes and opens.
            Sub(pack);
            Assert.True(pack.isClose);
            Assert.Equal("tool.onigiri_pack_open", pack.GetComponent<ItemStatus>().SubInteractKey);
            Use(good);
            Use(pack);
            Assert.Equal(Text("msg.onigiri_pack_is_close"), Msg());
            Assert.Equal(good.GetComponent<GrabbableItem>(), Held);
            Sub(pack);
            Assert.False(pack.isClose);

            // The grilled ball switches the pack to its yaki object and hides the plain one.
            // Param1 carries the menu name shown in the detail.
            Use(pack);
            Assert.Null(Held);
            Assert.True(Engine.GetField<GameObject>(pack, "yakiOnigiriObj").activeSelf);
            Assert.False(Engine.GetField<GameObject>(pack, "normalOnigiriObj").activeSelf);
            Assert.Equal(Text("menu.yaki_onigiri.name"), pack.GetComponent<ItemStatus>().Param1);
            Sub(pack);
            Sub(pack);
            Assert.True(pack.isClose);
            Assert.Equal(Menu("YakiOnigiri").packLabelName, Text(pack, "nameLabelText"));

            // With an empty pack in hand: a raw grilled ball, an unfinished ball, a filled pack.
            Use(other);
            Use(raw);
            Assert.Equal(Text("msg.undercooked_grill"), Msg());
            Use(unfinished);
            Assert.Equal(Text("msg.onigiri_not_complete"), Msg());
            Use(pack);
            Assert.Equal(Text("msg.cannot_stack_pack_is_used"), Msg());
            Assert.False(other.IsInOnigiri);
            Assert.Equal(other.GetComponent<GrabbableItem>(), Held);

            // An unfinished ball in hand is refused by the pack too.
            Put(0.6f);
            // The same check from the other side. Pick the unfinished ball up and use it on the
            // pack on the table.
            Use(unfinished);
            Use(other);
            Assert.Equal(Text("msg.onigiri_not_complete"), Msg());
            Assert.False(other.IsInOnigiri);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SidePackTakesItsOwnFriedKindAtAGoodRateAndClosesWhenFull()
        {
            SideMenuPack pack = null, other = null;
            SideMenu korokke = null, ebiten = null, burnt = null;
            Start(() =>
            {
                pack = SidePack(At(-0.6f));
                korokke = Korokke(At(-0.3f));
                ebiten = Korokke(At(0f), 1f, "Ebiten");
                burnt = Korokke(At(0.3f), 1.6f);
                other = SidePack(At(0.6f));
            });

            // The side pack uses msg.pack_is_close, not the rice-ball pack's message, when closed.
            Sub(pack);
            Use(korokke);
            Use(pack);
            Assert.Equal(Text("msg.pack_is_close"), Msg());
            Sub(pack);
            Assert.False(pack.isClose);
            // One korokke makes the pack complete, while one ebiten leaves other at amount 1 and
            // incomplete. How many pieces fill a pack therefore depends on the kind.
            Use(pack);
            Assert.Null(Held);
            Assert.True(pack.IsComplete);
            Assert.True(Engine.GetField<GameObject>(pack, "korokkeObj").activeSelf);
            Assert.Equal(Text("item.sidemenu_pack.name") + Environment.NewLine + string.Format(Text("tool.sidemenu_pack.detail"), Text("menu.korokke.name")), Shown);
            Sub(pack);
            Sub(pack);
            Assert.True(pack.isClose);
            Assert.Equal("", pack.GetComponent<ItemStatus>().SubInteractKey);
            Assert.Equal(new[] { "pack_korokke" }, GameMain.Achievements);

            // An over-fried piece, then another kind in a pack that is not full yet.
            Use(burnt);
            Use(other);
            Assert.Equal(Text("msg.overcooked_fry"), Msg());
            Assert.False(other.IsInItem);
            Put(0.3f);
            Use(ebiten);
            Use(other);
            Assert.Equal(1, (int)other.amount);
            Assert.False(other.IsComplete);
            // The burnt piece is both overcooked and a different kind from the ebiten inside. The
            // message shown is different_item_in_pack, so the kind is checked first.
            Use(burnt);
            Use(other);
            Assert.Equal(Text("msg.different_item_in_pack"), Msg());
            Assert.Equal(burnt.GetComponent<GrabbableItem>(), Held);

            // Not full: the lid closes and opens again.
            Sub(other);
            Assert.Equal("tool.onigiri_pack_open", other.GetComponent<ItemStatus>().SubInteractKey);
            Sub(other);
            Assert.False(other.isClose);
            Assert.Equal(new[] { "pack_korokke" }, GameMain.Achievements);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BottlesMakeACaseGoBackToTheHandAndCasesMerge()
        {
            DrinkCase empty = null;
            DrinkBottle tea = null, water = null;
            DrinkCaseWithBottle full = null;
            Start(() =>
            {
                Prefabs();
                empty = EmptyCase(Make("DrinkCaseEmpty", At(-0.6f), "drink_case_empty", typeof(DrinkCase)));
                tea = Bottle(At(-0.3f));
                water = Bottle(At(0f), "Water", "water");
                full = Case(At(0.3f));
            });
            // Read before tea is used up, for comparison with the bottle that comes back out of
            // the case.
            var teaData = tea.GetComponent<ToolItemBase>().ToolData;

            // The empty case is replaced, in its own position, by a full-case copy holding the one
            // bottle.
            Use(tea);
            Use(empty);
            Assert.Null(Held);
            Assert.True(empty == null);
            var made = All<DrinkCaseWithBottle>().Single(c => c != full);
            Assert.Equal(1, (int)made.CurrentAmount);
            Assert.Equal(At(-0.6f), made.transform.position);

            // The last bottle out to an empty hand leaves an empty case.
            Use(made);
            // Taking the only bottle replaces the case with an empty one. The original empty case
            // is gone, so Single finds just the new one.
            Assert.Equal(teaData, Held.GetComponent<ToolItemBase>().ToolData);
            Assert.True(made == null);
            empty = All<DrinkCase>().Single();
            // The bottle in hand is refused by the already full case with msg.is_full_stack. The
            // new empty case then takes it and becomes a case of one.
            Use(full);
            Assert.Equal(Text("msg.is_full_stack"), Msg());
            Use(empty);
            made = All<DrinkCaseWithBottle>().Single(c => c != full);
            // Water does not belong in a green tea case and is refused with msg.wrong_bottle_type.
            Use(water);
            Use(made);
            Assert.Equal(Text("msg.wrong_bottle_type"), Msg());
            Put(0f);

            // A full case in hand fills the other one and keeps the rest.
            Look(full);
            // GrabAll lifts the whole case, where a plain Use on a case hands out one bottle.
            main.Tap("GrabAll");
            Assert.Equal(full.GetComponent<GrabbableItem>(), Held);
            Use(made);
            // Worked numbers: the case of one grows to 12 while full drops to 1. Eleven bottles
            // moved, so full started with 12 and 12 is the most a case holds.
            Assert.Equal(12, (int)made.CurrentAmount);
            Assert.Equal(1, (int)full.CurrentAmount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BagTakesClosedPacksAndDrinksUpToThreeAndRefusesTheRest()
        {
            PaperBag bag = null, spare = null;
            BaseOnigiri ball = null;
            OnigiriPack pack = null;
            SideMenu korokke = null;
            SideMenuPack side = null;
            DrinkBottle tea = null, more = null;
            Start(() =>
            {
                bag = Bag(At(-0.6f));
                ball = RiceBall(At(-0.3f));
                pack = Pack(At(0f));
                korokke = Korokke(At(0.3f));
                side = SidePack(At(0.6f));
                tea = Bottle(At(-0.6f, 1.5f));
                more = Bottle(At(-0.2f, 1.5f));
                spare = Bag(At(0.2f, 1.5f));
            });

            // Putting the ball in, then picking the pack up. The still open pack is refused by the
            // bag with msg.onigiri_pack_is_open and stays in hand.
            Use(ball);
            Use(pack);
            Use(pack);
            Use(bag);
            Assert.Equal(Text("msg.onigiri_pack_is_open"), Msg());
            Assert.Equal(pack.GetComponent<GrabbableItem>(), Held);
            Put(-0.3f);
            Sub(pack);
            Use(pack);
            Use(bag);
            Assert.Null(Held);
            // One korokke completes the side pack, and Sub closes it ready for the bag.
            Use(korokke);
            Use(side);
            Sub(side);

            // The bag in hand takes the closed side pack and a bottle; a fourth item does not fit.
            Use(bag);
            Use(side);
            Use(tea);
            Assert.Equal(bag.GetComponent<GrabbableItem>(), Held);
            // The menu items and Param1 to Param3 follow the order in which the items went in.
            Assert.Equal(new[] { Menu("OnigiriUme"), Menu("Korokke"), Menu("GreenTea") }, bag.GetOrderMenuItemsInBag());
            var status = bag.GetComponent<ItemStatus>();
            Assert.Equal(new[] { Text("menu.onigiri_ume.name"), Text("menu.korokke.name"), Text("menu.green_tea.name") }, new[] { status.Param1, status.Param2, status.Param3 });
            // A fourth item is refused with msg.is_full, and the count stays at three.
            Use(more);
            Assert.Equal(Text("msg.is_full"), Msg());
            Assert.Equal(3, bag.inBagItems.Count);

            // A used bag does not stack; the last item comes back out to an empty hand.
            Use(spare);
            Assert.Equal(Text("msg.cannot_stack_bag_is_used"), Msg());
            Put(-0.3f);
            // Sub returns the last item put in, the tea, and clears its name slot Param3.
            Sub(bag);
            Assert.Equal(tea.GetComponent<GrabbableItem>(), Held);
            Assert.Equal(2, bag.inBagItems.Count);
            Assert.Equal("", status.Param3);

            // A bottle that names no menu item goes in without a name and counts for no order.
            tea.GetComponent<OrderMenuItemHolder>().menuItem = null;
            Use(bag);
            Assert.Equal(3, bag.inBagItems.Count);
            Assert.Equal("", status.Param3);
            Assert.Equal(2, bag.GetOrderMenuItemsInBag().Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EmptyPacksAndBagsStackAndUnstack()
        {
            OnigiriPack pack = null, pack2 = null;
            SideMenuPack side = null, side2 = null;
            PaperBag bag = null, bag2 = null;
            Start(() =>
            {
                Prefabs();
                pack = Pack(At(-0.6f));
                pack2 = Pack(At(-0.3f));
                side = SidePack(At(0f));
                side2 = SidePack(At(0.3f));
                bag = Bag(At(0.6f));
                bag2 = Bag(At(0f, 1.5f));
            });

            // Each pair merges: using an empty item on a like one leaves the hand empty and
            // replaces both with a stack of two. The stack stands where the second item stood, so
            // packs stand at -0.3.
            Use(pack);
            Use(pack2);
            Use(side);
            Use(side2);
            Use(bag);
            Use(bag2);
            Assert.Null(Held);
            Assert.Empty(All<OnigiriPack>());
            Assert.Empty(All<SideMenuPack>());
            Assert.Empty(All<PaperBag>());
            var packs = All<PackageStack>().Single();
            var sides = All<SideMenuPackStack>().Single();
            var bags = All<PaperBagStack>().Single();
            Assert.Equal(At(-0.3f), packs.transform.position);
            Assert.Equal(new[] { 2, 2, 2 }, new[] { (int)packs.CurrentAmount, (int)sides.CurrentAmount, (int)bags.CurrentAmount });

            // One off the stack to the hand, and back on.
            Use(bags);
            Assert.NotNull(Held.GetComponent<PaperBag>());
            Assert.Equal(1, (int)bags.CurrentAmount);
            Use(bags);
            Assert.Equal(2, (int)bags.CurrentAmount);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
