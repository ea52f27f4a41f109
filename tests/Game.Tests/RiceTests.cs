// Rice. The bag, the measuring box, the pot at the sink and in the rice cooker, the paddles
// and the rice-ball mould on a worktable, used as the player does.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RiceTests : GameMainTest
    {
        /// <summary>
        /// SinkPos and CookerPos are the hold points on top of the sink and cooker plates, so a pot
        /// built at either one starts out held there, as the first asserts of two tests check. The
        /// free spots are bare table top where things are put down: the table's top is at 0.55 +
        /// 0.4 / 2 = 0.75.
        /// </summary>
        static readonly Vector3 SinkPos = new Vector3(0f, 0.79f, 1.2f), CookerPos = new Vector3(0.7f, 0.79f, 1.2f);
        static readonly Vector3 FreeSpot = new Vector3(-1f, 0.75f, 0.7f), FreeSpot2 = new Vector3(-1.4f, 0.75f, 0.7f);

        /// <summary>
        /// Set by Build inside the scene's start callback and read by each test after Build
        /// returns.
        /// </summary>
        RiceBag bag;
        ToolMasu masu;
        ToolKama pot;
        ToolHolder sink, cookerHolder;
        WaterValve valve;
        RiceCooker cooker;
        RiceCookerLid lid;
        ToolRicePaddle paddle;
        RicePaddleLarge largePaddle;
        OnigiriMold mould;
        OnigiriMoldToolTrigger[] holes;
        /// <summary>
        /// The cooker's only LED renderer; the tests read the emission colour of its shared
        /// material to see whether the cooker is on.
        /// </summary>
        MeshRenderer led;

        // An item as the scene holds one, with its reticle keys and, for a tool, its ToolData.
        static GameObject Item(string name, Vector3 pos, string data, string key, params Type[] scripts)
            => GameMain.Named(GameMain.Item(name, pos, Types(scripts)), data, key);

        // Objects made in a prefab builder are prefabs: no messages until instantiated.
        static GameObject Prefab(string name, string data, string key, params Type[] scripts)
            => GameMain.Named(GameMain.Prefab("Prefabs/Tests/" + name, Types(scripts)), data, key);

        /// <summary>
        /// Every item gets ItemStatus, GrabbableItem and SavableObject first, then the scripts
        /// asked for.
        /// </summary>
        static Type[] Types(Type[] scripts) => new[] { typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject) }.Concat(scripts).ToArray();

        /// <summary>
        /// Wires a bag, or the bag prefab, to the empty-bag prefab; the second test sees an empty
        /// bag take the bag's place once its last rice is scooped or poured out.
        /// </summary>
        static RiceBag Bag(GameObject go, GameObject emptyPf)
        {
            var b = go.GetComponent<RiceBag>();
            Engine.SetField(b, "replaceItemPrefab", emptyPf);
            Engine.SetField(b, "spawnItemPrefab", null);
            return b;
        }

        // A table holder: a plate the pot is set on, its hold point on the plate's top.
        static ToolHolder Holder(string name, Vector3 holdPos)
        {
            // The object sits 0.04 below holdPos, and the plate spans 0 to 0.04 up from it, so the
            // plate's top and the hold point, also 0.04 up, both land on holdPos. For SinkPos that
            // is an object at y 0.75, the table top, with its plate and hold point reaching 0.79.
            var go = GameMain.Item(name, holdPos - new Vector3(0f, 0.04f, 0f), typeof(ToolHolder));
            var plate = go.GetComponentInChildren<BoxCollider>();
            plate.center = new Vector3(0f, 0.02f, 0f);
            plate.size = new Vector3(0.3f, 0.04f, 0.3f);
            var holder = go.GetComponent<ToolHolder>();
            holder.targetToolData = Resources.Load<ToolData>("Tool_Kama");
            Engine.SetField(holder, "targetCol", plate);
            holder.HoldPosTf.localPosition = new Vector3(0f, 0.04f, 0f);
            return holder;
        }

        /// <summary>
        /// Prefabs are made before GameMain.Start and the scene objects inside its callback. With
        /// potInCooker the pot is built on the cooker plate instead of the sink.
        /// </summary>
        void Build(bool potInCooker = false)
        {
            var bagPf = Prefab("RiceBag", "RiceBag", "rice_bag", typeof(ToolNormalItem), typeof(RiceBag));
            var emptyPf = Prefab("RiceBagEmpty", "RiceBagEmpty", "rice_bag_empty", typeof(ToolNormalItem), typeof(RiceBagEmpty));
            // The empty-bag prefab points back at the bag prefab, and the next line points the bag
            // prefab at the empty one, so each can turn into the other.
            Engine.SetField(emptyPf.GetComponent<RiceBagEmpty>(), "riceBagPf", bagPf);
            Bag(bagPf, emptyPf);
            var onigiriPf = Prefab("BaseOnigiri", "Onigiri", "onigiri", typeof(ToolNormalItem), typeof(BaseOnigiri));

            main = GameMain.Start(() =>
            {
                var table = new GameObject("Table");
                table.transform.position = new Vector3(0f, 0.55f, 1.05f);
                table.AddComponent<BoxCollider>().size = new Vector3(4f, 0.4f, 1.1f);

                bag = Bag(Item("RiceBag", new Vector3(-1f, 0.75f, 1.2f), "RiceBag", "rice_bag", typeof(ToolNormalItem), typeof(RiceBag)), emptyPf);
                masu = Item("Masu", new Vector3(-0.5f, 0.75f, 1.2f), "Masu", "masu", typeof(ToolMasu)).GetComponent<ToolMasu>();

                // Built at a holder's hold point, the pot starts out held by that holder.
                var kama = Item("Kama", potInCooker ? CookerPos : SinkPos, "Kama", "kama", typeof(ToolKama), typeof(KamaControl));
                pot = kama.GetComponent<ToolKama>();
                Engine.SetField(kama.GetComponent<KamaControl>(), "toolKama", pot);

                sink = Holder("SinkHolder", SinkPos);
                valve = GameMain.Named(GameMain.Item("WaterValve", new Vector3(0.35f, 0.85f, 1.45f), typeof(ItemStatus), typeof(WaterValve)), null, "water_valve").GetComponent<WaterValve>();
                valve.GetComponent<ItemStatus>().InteractKey = "guide.open_faucet";
                // The valve gets the pot's ToolData and the sink holder; water only runs into a
                // pot in that holder in these tests.
                Engine.SetField(valve, "kamaToolData", Resources.Load<ToolData>("Tool_Kama"));
                Engine.SetField(valve, "toolHolder", sink);

                cookerHolder = Holder("CookerHolder", CookerPos);
                cooker = GameMain.Named(GameMain.Item("RiceCooker", new Vector3(1.1f, 0.75f, 1.2f), typeof(ItemStatus), typeof(RiceCooker)), null, "rice_cooker").GetComponent<RiceCooker>();
                lid = GameMain.Named(GameMain.Item("RiceCookerLid", new Vector3(0.7f, 1.05f, 1.5f), typeof(ItemStatus), typeof(RiceCookerLid)), null, "rice_cooker_lid").GetComponent<RiceCookerLid>();
                // The LED is a child of the cooker, and the cooker, lid and cooker holder are
                // linked both ways through the fields below.
                led = new GameObject("Led").AddComponent<MeshRenderer>();
                led.transform.SetParent(cooker.transform, false);
                Engine.SetField(cooker, "lidInteractable", lid);
                Engine.SetField(cooker, "toolHolder", cookerHolder);
                Engine.SetField(cooker, "ledMeshRenderers", new[] { led });
                Engine.SetField(lid, "riceCooker", cooker);
                Engine.SetField(lid, "lidCollider", lid.GetComponentInChildren<BoxCollider>());

                paddle = Item("RicePaddle", new Vector3(-0.6f, 0.75f, 0.7f), "RicePaddle", "rice_paddle", typeof(ToolRicePaddle)).GetComponent<ToolRicePaddle>();
                largePaddle = Item("RicePaddleLarge", new Vector3(-0.2f, 0.75f, 0.7f), "RicePaddleLarge", "rice_paddle_large", typeof(ToolNormalItem), typeof(RicePaddleLarge)).GetComponent<RicePaddleLarge>();
                BuildMould(new Vector3(0.4f, 0.75f, 0.7f));
            });
            // Set only after the scene has started; the rice balls taken out of the mould in the
            // first test are counted as BaseOnigiri.
            ResourceManager.Instance.baseOnigiriPf = onigiriPf;
        }

        // The mould: a slab with five holes on top, each hole a trigger script over its own
        // collider, and a rice-ball model per hole.
        void BuildMould(Vector3 pos)
        {
            var go = Item("OnigiriMold", pos, "OnigiriMold", "onigiri_mold", typeof(ToolOnigiriMold), typeof(OnigiriMold));
            var slab = go.GetComponentInChildren<BoxCollider>();
            slab.center = new Vector3(0f, 0.02f, 0f);
            // A 0.7 wide slab with its top 0.04 above the mould's origin; the holes below lie well
            // inside its width.
            slab.size = new Vector3(0.7f, 0.04f, 0.12f);
            mould = go.GetComponent<OnigiriMold>();
            var tool = go.GetComponent<ToolOnigiriMold>();
            holes = new OnigiriMoldToolTrigger[5];
            var balls = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                var hole = new GameObject("Hole" + i) { layer = GameMain.ItemLayer };
                hole.transform.SetParent(go.transform, false);
                // Hole centres at x -0.2, -0.1, 0, 0.1 and 0.2, each 0.1 apart.
                hole.transform.localPosition = new Vector3(-0.2f + 0.1f * i, 0f, 0f);
                hole.AddComponent<ItemStatus>();
                holes[i] = GameMain.Named(hole, null, "onigiri_mold").AddComponent<OnigiriMoldToolTrigger>();
                var col = new GameObject("HoleCol") { layer = GameMain.ItemLayer }.AddComponent<BoxCollider>();
                col.transform.SetParent(hole.transform, false);
                // A thin trigger from 0.04 to 0.05 up, just on top of the slab, and 0.08 across,
                // so neighbouring holes 0.1 apart don't overlap.
                col.center = new Vector3(0f, 0.045f, 0f);
                col.size = new Vector3(0.08f, 0.01f, 0.08f);
                holes[i].holeCollider = col;
                Engine.SetField(holes[i], "toolOnigiriMold", tool);
                Engine.SetField(holes[i], "onigiriMold", mould);
                // moldIndex i is the index that mould.IsOnigiriActive(i) reports on in the tests.
                Engine.SetField(holes[i], "moldIndex", i);
                balls[i] = new GameObject("Onigiri" + i);
                balls[i].transform.SetParent(hole.transform, false);
            }
            // The mould and its tool share the same array of rice-ball objects.
            mould.onigiriMoldToolTriggers = holes;
            Engine.SetField(mould, "onigiriObjects", balls);
            Engine.SetField(tool, "onigiriObjects", balls);
        }

        [Fact]
        public void CooksRiceAndShapesRiceBallsAsThePlayerDoes()
        {
            Build();
            Assert.Same(pot, sink.holdingToolItem);

            // Open the bag, measure a box of rice and pour it into the pot at the sink, then pour
            // from the bag itself.
            Use(bag, "SubInteract");
            // With an empty hand Use picks a thing up; with something held it applies that to the
            // target. Here the masu is taken up and then scooped from the open bag.
            Use(masu);
            Use(bag);
            // One scoop of the box is 150.
            Assert.Equal(150, (int)masu.riceAmount);
            Use(pot);
            Assert.Equal(150, (int)pot.rawRiceAmount);
            PutDown(FreeSpot);
            Use(bag);
            Use(pot);
            // The bag itself pours 1500: 150 from the box + 1500 = 1650.
            Assert.Equal(1650, (int)pot.rawRiceAmount);
            PutDown(FreeSpot2);

            // Water runs into the pot until it is full.
            Use(valve);
            // Fails if the pot is not full within RunUntil's limit of 200.
            Assert.True(Engine.RunUntil(() => pot.IsFillWater, 200));
            // The second use closes the valve again.
            Use(valve);
            Look(pot);
            // The pot shows 1650 raw rice and its water as 1 in percent format.
            Assert.Equal(Detail("kama", string.Format(Text("tool.kama.uncooked_rice"), 1650), string.Format(Text("tool.kama.water_amount"), 1f.ToString("P0"))), Shown);

            // Into the rice cooker, lid closed, cook.
            Use(lid);
            Use(pot);
            // Using the plate's collider with the pot in hand sets the pot into the cooker holder.
            Use(cookerHolder.GetComponentInChildren<BoxCollider>());
            Assert.Same(pot, cookerHolder.holdingToolItem);
            Use(lid);
            Assert.False(lid.isOpen);
            Use(cooker);
            Assert.True(cooker.isCooking);
            Engine.RunSeconds(10f);
            // 50 after 10 seconds, so a full cook takes 20 seconds.
            Assert.Equal(Detail("rice_cooker", string.Format(Text("rice_cooker.status.cooking"), 50)), Shown);
            Assert.Equal(new Color(0f, 2f, 4f), led.sharedMaterial.GetColor("_EmissionColor"));
            Engine.RunSeconds(10f);
            // Two steps more so the cooker can finish after the 20 seconds.
            Engine.Step(2);
            Assert.False(cooker.isCooking);
            Assert.True(pot.isCooked);
            // Cooking doubles the rice: 1650 raw gives 3300 cooked.
            Assert.Equal(3300, (int)pot.cookedRiceAmount);
            // The day's electricity time counts only the 20 seconds of cooking, within 0.1.
            Assert.InRange((float)main.Game.electricUseTimeInDay, 19.9f, 20.1f);
            Assert.EndsWith(Text("rice_cooker.status.warm"), Shown);

            // The small paddle takes one ball into a hole; the large one takes three and puts
            // them into the next empty holes.
            Use(lid);
            Use(paddle);
            Use(pot);
            Assert.True(paddle.isRiceBallActive);
            Use(holes[0].holeCollider);
            Assert.False(paddle.isRiceBallActive);
            Assert.True(mould.IsOnigiriActive(0));
            // Puts the small paddle back on its build spot so the hand is free for the large one.
            PutDown(new Vector3(-0.6f, 0.75f, 0.7f));
            Use(largePaddle);
            Use(pot);
            // 3300 less 600 taken by both paddles for four balls leaves 2700.
            Assert.Equal(2700, (int)pot.cookedRiceAmount);
            // Aimed at hole 2 with hole 0 filled, the three balls land in holes 1 to 3, not 2 to
            // 4, so filling starts at the lowest empty hole, not the one aimed at.
            Use(holes[2].holeCollider);
            Assert.True(largePaddle.IsEmpty);
            Assert.True(Enumerable.Range(0, 4).All(i => mould.IsOnigiriActive(i)));
            Assert.False(mould.IsOnigiriActive(4));
            PutDown(new Vector3(-0.2f, 0.75f, 0.7f));

            // Empty hands take the rice balls out: one per filled hole, the mould in hand.
            main.LookAt(mould.transform.position + new Vector3(0.3f, 0.03f, 0f));
            main.Tap("SubInteract");
            Engine.Step();
            // One rice ball per filled hole: four.
            Assert.Equal(4, All<BaseOnigiri>().Length);
            Assert.Same(mould.GetComponent<GrabbableItem>(), Held);
            Assert.False(mould.IsAnyOnigiriActive);
            Assert.Empty(Engine.Exceptions);
        }


        [Fact]
        public void AnEmptiedBagBecomesAnEmptyBagAndABagAgainWhenRiceGoesIn()
        {
            Build();
            // Leaves less than the box's 150 in the bag, so one scoop empties it.
            bag.SetAmount(100);
            Use(bag, "SubInteract");

            // The last of the bag, less than a box, scooped leaves an empty bag where the bag
            // stood.
            Use(masu);
            Use(bag);
            Assert.Equal(100, (int)masu.riceAmount);
            // Assert.True with == instead of Assert.Null: Unity's overloaded equality reports a
            // destroyed object as null even though the reference is still set.
            Assert.True(bag == null);
            var empty = All<RiceBagEmpty>().Single();
            // The empty bag appears at the bag's build position.
            Assert.Equal(new Vector3(-1f, 0.75f, 1.2f), empty.transform.position);
            // With 100 in the box, using the empty bag pours it back and turns it into a bag of
            // 100, already open.
            Use(empty);
            Assert.True(empty == null);
            var bag2 = All<RiceBag>().Single();
            Assert.Equal(100, (int)bag2.CurrentAmount);
            Assert.True(Engine.GetField<bool>(bag2, "isOpen"));
            Assert.Equal(0, (int)masu.riceAmount);
            PutDown(FreeSpot);

            // A bag poured out whole into the pot becomes an empty bag in hand; the pot's dry
            // rice goes back into it.
            Use(bag2);
            Use(pot);
            Assert.Equal(100, (int)pot.rawRiceAmount);
            // The bag held only 100, so pouring it out whole turns it into an empty bag that stays
            // in hand.
            Assert.True(bag2 == null);
            empty = Held.GetComponent<RiceBagEmpty>();
            Assert.NotNull(empty);
            PutDown(FreeSpot2);
            // Picks up the pot and pours its dry rice back into the empty bag, which becomes a bag
            // of 100 again.
            Use(pot);
            Use(empty);
            Assert.Equal(100, (int)All<RiceBag>().Single().CurrentAmount);
            Assert.True(pot.IsAllEmpty);

            // A full box into a pot with less room than that: what fits goes in, the rest stays.
            PutDown(SinkPos);
            pot.AddRawRice(2900);
            masu.FillRice();
            Use(masu);
            Use(pot);
            // 2900 + 100 reaches the pot's cap of 3000, so 100 of the box's 150 goes in and 50
            // stays.
            Assert.Equal(3000, (int)pot.rawRiceAmount);
            Assert.Equal(50, (int)masu.riceAmount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RiceCookerRefusesWithoutRiceWaterClosedLidOrPot()
        {
            Build(potInCooker: true);
            Assert.Same(pot, cookerHolder.holdingToolItem);
            Use(cooker);
            // The pot is in the cooker with the lid closed but holds no rice, so the rice check
            // answers first.
            Assert.Equal(Text("msg.kama_no_rice"), CenterMsg);

            // A closed bag gives nothing; opened, its rice goes into the pot.
            Use(masu);
            Use(bag);
            Assert.Equal(Text("msg.bag_is_close"), CenterMsg);
            Assert.Equal(0, (int)masu.riceAmount);
            Use(bag, "SubInteract");
            Use(bag);
            Use(pot);
            PutDown(FreeSpot);
            Assert.Equal(150, (int)pot.rawRiceAmount);
            Use(cooker);
            // Rice is in but there is no water.
            Assert.Equal(Text("msg.kama_no_water"), CenterMsg);

            // Opens the lid, which starts closed.
            Use(lid);
            Use(cooker);
            // Water is still missing here, yet the lid is reported, so the lid is checked before
            // the water.
            Assert.Equal(Text("msg.kama_not_close"), CenterMsg);
            // Takes the pot out of the cooker, then closes the lid on an empty holder.
            Use(pot);
            Use(lid);
            Use(cooker);
            Assert.Equal(Text("msg.no_kama"), CenterMsg);
            Engine.RunSeconds(1f);
            Assert.False(cooker.isCooking);
            // After each refusal the cooker stays off: LED black, no electricity counted and the
            // pot's rice untouched.
            Assert.Equal(Color.black, led.sharedMaterial.GetColor("_EmissionColor"));
            Assert.Equal(0f, (float)main.Game.electricUseTimeInDay);
            Assert.Equal(150, (int)pot.rawRiceAmount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RawRiceStaysInThePotOnceWaterIsInAndAnEmptyBagGivesNone()
        {
            Build();
            Use(bag, "SubInteract");
            Use(bag);
            Use(pot);
            PutDown(FreeSpot2);
            // The day counts the tap's time only while it runs.
            Use(valve);
            Use(valve);
            Assert.False(pot.IsWaterEmpty);
            Assert.False(pot.IsFillWater);
            float water = main.Game.waterUseTimeInDay;
            // The tap time equals the water amount over 0.5, to one decimal place; for example, an
            // amount of 0.1 means 0.2 seconds.
            Assert.Equal((float)pot.waterAmount / 0.5f, water, 1);
            Engine.RunSeconds(1f);
            // A second with the tap shut adds nothing.
            Assert.Equal(water, (float)main.Game.waterUseTimeInDay);

            Use(masu);
            Use(pot);
            // Once water is in, raw rice can't be taken out of the pot: the box stays at 0.
            Assert.Equal(Text("msg.cant_back_in_water"), CenterMsg);
            Assert.Equal(0, (int)masu.riceAmount);
            PutDown(FreeSpot);
            // Clears the message so the next assert sees a message shown anew.
            GameMain.CenterMsgText.text = "";
            Use(pot);
            Use(bag);
            Assert.Equal(Text("msg.cant_back_in_water"), CenterMsg);
            Assert.Equal(1500, (int)pot.rawRiceAmount);
            // The bag keeps 3500 after the 1500 it poured; the pot's rice isn't poured back.
            Assert.Equal(3500, (int)bag.CurrentAmount);
            PutDown(new Vector3(-0.6f, 0.75f, 1.2f));

            // A bag restored from a save with nothing in it refuses to pour.
            bag.GetComponent<SavableObject>().ApplyState(new SerializableObjectState { uniqueId = "bag", position = bag.transform.position, isOpen = true });
            Use(bag);
            Assert.Equal(0, (int)bag.CurrentAmount);
            Use(pot);
            Assert.Equal(Text("msg.empty_rice_bag"), CenterMsg);
            Assert.Equal(1500, (int)pot.rawRiceAmount);

            // The bag tool restored empty shows no rice.
            ToolRiceBag tool = null;
            Engine.Build(() => tool = Item("ToolRiceBag", FreeSpot, "RiceBag", "rice_bag", typeof(ToolRiceBag)).GetComponent<ToolRiceBag>());
            Engine.Step();
            // Restored with no amount, the tool hides its rice surface.
            tool.GetComponent<SavableObject>().ApplyState(new SerializableObjectState { uniqueId = "toolbag", position = FreeSpot });
            Engine.Step();
            Assert.False(Engine.GetField<GameObject>(tool, "riceSurfaceObj").activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    
        [Fact]
        public void AHoldAtTheWasteBinEmptiesThePotThePaddlesAndTheMouldWhichStayInHand()
        {
            Build();
            WasteBin bin = null;
            Engine.Build(() => bin = GameMain.Named(GameMain.Item("WasteBin", new Vector3(-1.2f, 0.05f, 0.2f), typeof(ItemStatus), typeof(WasteBin)), null, "waste_bin").GetComponent<WasteBin>());
            pot.AddRawRice(300);
            paddle.ActivateRice();
            largePaddle.AddRice(300);
            mould.ActivateOnigiri(0, false);
            // Each tool paired with the check that it holds nothing; all four are filled above so
            // each check starts false.
            var tools = new (Component tool, System.Func<bool> empty)[]
            {
                (pot, () => pot.IsAllEmpty),
                (paddle, () => !paddle.isRiceBallActive),
                (largePaddle, () => largePaddle.IsEmpty),
                (mould, () => !mould.IsAnyOnigiriActive),
            };
            foreach (var (tool, empty) in tools)
            {
                // The spot the tool is put back on, 0.005 above where it was taken from, so the
                // hand is empty before the next tool is picked up.
                Vector3 from = tool.transform.position + new Vector3(0f, 0.005f, 0f);
                Use(tool);
                Assert.Same(tool.gameObject, Held.gameObject);
                Assert.False(empty());
                Look(bin);
                // Holding Interact for 0.8 seconds at the bin empties the held tool but keeps it
                // in hand.
                main.Hold("Interact", 0.8f);
                Assert.True(empty(), tool.name);
                Assert.Same(tool.gameObject, Held.gameObject);
                PutDown(from);
                Assert.Null(Held);
            }
            Assert.Empty(Engine.Exceptions);
        }
    }
}
