// Customers and registers. The shop as the game scene holds it: the shutter, the day
// clock, a spawner with a customer prefab walking through the register search area and the door
// chime, one register lane with its screen and bag drop, the kitchen monitor, the order manager
// with the menu from Resources, and the bonus manager with a lucky cat.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests that need the shop call BuildShop first and then advance it with Engine.Step,
    /// RunSeconds and RunUntil, reading and writing private state through Engine.GetField and
    /// SetField; the rating test starts a game without the shop.
    /// </summary>
    public class CustomerTests : GameMainTest
    {
        /// <summary>
        /// Assigned inside the builder given to GameMain.Start in BuildShop; the helpers below read
        /// them, so they are usable only after BuildShop.
        /// </summary>
        ShopShutter shutter;
        RegisterLane lane;
        RegisterUi register;
        PaperBagSubmitPos submitPos;
        KitchenMonitorUi monitor;
        AudioSource chime;

        void BuildShop()
        {
            main = GameMain.Start(() =>
            {
                // Registered under the same path the spawner's prefab list loads below, so
                // Resources.Load there returns the customer built by this lambda.
                Engine.Prefab("Prefabs/Customers/Customer", root =>
                {
                    root.AddComponent<NavMeshAgent>();
                    var animator = root.AddComponent<Animator>();
                    root.AddComponent<Rigidbody>();
                    // The body box spans y 0 to 1.8 (centre 0.9, height 1.8), inside the 0 to 2
                    // span of the boxes made by Trigger, so a walking customer can overlap them.
                    var box = root.AddComponent<BoxCollider>();
                    box.center = new Vector3(0f, 0.9f, 0f);
                    box.size = new Vector3(0.5f, 1.8f, 0.5f);
                    var ik = root.AddComponent<CustomerIkControl>();
                    Engine.FillReferences(ik);
                    var customer = root.AddComponent<CustomerController>();
                    Engine.SetField(customer, "animator", animator);
                    Engine.SetField(customer, "customerIkControl", ik);
                    Engine.FillReferences(customer);
                });

                Kit.Make<DayTimeManager>("DayTimeManager");
                Kit.Make<BonusManager>("BonusManager");
                Kit.Make<Manekineko>("Manekineko");
                shutter = GameMain.Item("Shutter", new Vector3(-0.7f, 0.8f, 1.2f), typeof(ItemStatus), typeof(ShopShutter)).GetComponent<ShopShutter>();

                // Customers come in at x 4, pass the search area and the door, and leave at x -4.
                var spawner = Kit.Make<CustomerSpawner>("CustomerSpawner");
                Engine.SetField(spawner, "customerPfs", new[] { Resources.Load<GameObject>("Prefabs/Customers/Customer") });
                Engine.SetField(spawner, "spawnPosTf", new[] { Point("Spawn", new Vector3(4f, 0f, 8f)) });
                Engine.SetField(spawner, "leavePosTf", new[] { Point("Leave", new Vector3(-4f, 0f, 8f)) });
                // Tagged so the area can be found by its tag; its 1 by 1 trigger around x 2, z 8
                // lies between the spawn at x 4 and the leave point at x -4.
                var area = Point("RegisterSearchArea", new Vector3(2f, 0f, 8f)).gameObject;
                area.tag = "RegisterSearchArea";
                Trigger(area);
                var door = Kit.Make<EnterShopSound>("Door");
                door.transform.position = new Vector3(1f, 0f, 7f);
                // Narrowed to 0.6 by 0.6, the door trigger covers x 0.7 to 1.3 and z 6.7 to 7.3.
                Trigger(door.gameObject).size = new Vector3(0.6f, 2f, 0.6f);
                // Kept so tests can count door chimes through the stub's playedClips list.
                chime = (AudioSource)Engine.GetField(door, "audioSource");

                lane = Kit.Make<RegisterLane>("RegisterLane");
                lane.transform.position = new Vector3(0f, 0f, 6f);
                submitPos = GameMain.Item("PaperBagSubmitPos", new Vector3(0f, 0.8f, 1.2f), typeof(ItemStatus), typeof(ToolReleaseFixedPos), typeof(PaperBagSubmitPos)).GetComponent<PaperBagSubmitPos>();
                // Cleared so the bag drop starts empty; the wrong-bag test checks it is null again
                // after the bag is taken back.
                submitPos.submittedPaperBag = null;
                var fixedPos = submitPos.GetComponent<ToolReleaseFixedPos>();
                // The fixed release position is given the paper-bag tool data from Resources, with
                // its release point 0.2 above the drop.
                fixedPos.targetToolData = Resources.Load<ToolData>("Tool_PaperBag");
                fixedPos.releasePosTf.localPosition = new Vector3(0f, 0.2f, 0f);
                Engine.SetField(submitPos, "targetLane", lane);
                lane.paperBagSubmitPos = submitPos;

                register = GameMain.Item("Register", new Vector3(0.7f, 0.8f, 1.2f), typeof(ItemStatus), typeof(RegisterUi)).GetComponent<RegisterUi>();
                Engine.SetField(register, "targetLane", lane);
                // Three order rows as children of the register; the first test expects a single
                // active one for a one-item order, as GetComponentsInChildren skips inactive
                // objects by default.
                Engine.SetField(register, "orderItemUis", Enumerable.Range(0, 3).Select(i => Kit.Make<OrderItemUi>("OrderItem" + i, register.transform)).ToList());

                var orders = Kit.Make<CustomerOrderManager>("CustomerOrderManager");
                // The tests load the same OrderMenu folder to pick items and compare them with the
                // lane's order.
                Engine.SetField(orders, "masterMenuList", Resources.LoadAll<OrderMenuItem>("OrderMenu").ToList());
                Engine.SetField(orders, "registerLanes", new System.Collections.Generic.List<RegisterLane> { lane });

                monitor = Kit.Make<KitchenMonitorUi>("KitchenMonitor");
                // The template row, holding one item template, is deactivated before the monitor
                // gets it, so the tests' GetComponentsInChildren checks see only active rows.
                var row = Kit.Make<KitchenMonitorLaneUi>("LaneRow", monitor.transform);
                Engine.SetField(row, "orderItemOriginObj", Kit.Make<KitchenOrderItemUi>("OrderItem", row.transform).gameObject);
                row.gameObject.SetActive(false);
                Engine.SetField(monitor, "kitchenMonitorLaneUiOriginObj", row.gameObject);
            });
        }

        /// <summary>
        /// A trigger 1 wide, 1 deep and 2 tall whose bottom sits at the object's origin (centre y
        /// 1); returned so the door can resize it.
        /// </summary>
        static BoxCollider Trigger(GameObject go)
        {
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 1f, 0f);
            box.size = new Vector3(1f, 2f, 1f);
            return box;
        }

        // The customer the lane serves.
        CustomerController Customer => Engine.GetField<CustomerController>(lane, "currentUser");

        void PressShutter() => Use(shutter);

        // Opens the shop and waits for the first customer to hand over an order.
        void WaitForOrder()
        {
            PressShutter();
            // Assert.True makes a run that never reaches PendingConfirmation within the limit fail
            // instead of going on.
            Assert.True(Engine.RunUntil(() => lane.CurrentStatus == LaneStatus.PendingConfirmation, 900));
        }

        /// <summary>
        /// Using the register confirms the pending order; the first test sees the lane move to
        /// OrderInProgress.
        /// </summary>
        void Accept() => Use(register);

        // A paper bag on the counter with one pack per menu item placed in it, then grabbed and
        // handed over at the bag drop.
        PaperBag HandOverBag(params OrderMenuItem[] items)
        {
            var bagObj = GameMain.Named(GameMain.Item("PaperBag", new Vector3(-0.35f, 0.8f, 1.2f), typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject), typeof(ToolNormalItem), typeof(PaperBag)), "PaperBag", "paper_bag");
            Engine.Step(2);
            var bag = bagObj.GetComponent<PaperBag>();
            foreach (var item in items)
            {
                // One pack per item, each holding the given menu item; passing a wrong item is how
                // the wrong-bag test hands over a mismatched bag.
                var pack = GameMain.Item("Pack", new Vector3(0f, 0f, 2f), typeof(ItemStatus), typeof(GrabbableItem), typeof(OrderMenuItemHolder));
                pack.GetComponent<OrderMenuItemHolder>().menuItem = item;
                Engine.Step();
                bag.PutItemInBag(pack.GetComponent<GrabbableItem>());
            }
            // Using the bag picks it up, checked against Held, and Interact while looking at the
            // drop hands it over.
            Use(bag);
            Assert.Same(bag.GetComponent<GrabbableItem>(), Held);
            main.LookAt(submitPos);
            main.Tap("Interact");
            return bag;
        }

        [Fact]
        public void CustomerOrdersAtTheRegisterAndPaysForTheBagWithTheLuckyCatBonus()
        {
            BuildShop();
            WaitForOrder();
            // Opening the shutter started the day, turned its prompt into closing, chimed the door
            // once and counted one customer.
            Assert.True(DayTimeManager.Instance.isDayTimeActive);
            Assert.Equal("tool.shutter_close", shutter.GetComponent<ItemStatus>().InteractKey);
            Assert.Single(chime.playedClips);
            Assert.Equal(1, (int)main.Game.totalCustomer);
            var customer = Customer;

            // The player reads the order off the register's screen.
            string shown = Text(Assert.Single(register.GetComponentsInChildren<OrderItemUi>()), "itemNameText");
            var item = Resources.LoadAll<OrderMenuItem>("OrderMenu").Single(i => i.LocalizedName == shown);
            // A one-item order is a rice ball, which the last test shows always leads an order.
            Assert.Equal(OrderMenuItemType.Onigiri, item.itemType);
            Assert.Equal("Confirm the order", Text(register, "currentStatusText"));
            // The total is the single item's price, cast to int and formatted with thousands
            // separators.
            Assert.Equal($"Total ￥{(int)item.price:N0}", Text(register, "totalPriceText"));
            var row = Assert.Single(monitor.GetComponentsInChildren<KitchenMonitorLaneUi>());
            Assert.Equal("Register 1", Text(row, "laneIdText"));
            Engine.Step();
            Assert.Equal("01:59", Text(row, "timeRemainText"));

            Accept();
            Assert.Equal(LaneStatus.OrderInProgress, lane.CurrentStatus);
            Assert.Equal("Preparing", Text(register, "currentStatusText"));
            Assert.Equal("Preparing", Text(row, "statusText"));

            int cash = SaveDataBridge.CurrentCash;
            var bag = HandOverBag(item);
            Engine.RunSeconds(1f);
            // The lucky cat is expected to lift the pay to 1.5 times the price, rounded up: a
            // price of 135 would pay ceil(202.5) = 203.
            int paid = Mathf.CeilToInt(item.price * 1.5f);
            Assert.Equal(cash + paid, (int)SaveDataBridge.CurrentCash);
            Assert.Equal($"+￥{paid:#,0}", Text(StatusUi.Instance, "cashPopupText"));
            Assert.Equal("+10", Text(StatusUi.Instance, "expPopupText"));
            // A new game's rating is 2: 2 + 0.02 = 2.02, as the later tests' 1.95 and 1.85 also
            // bear out.
            Assert.Equal("+0.02", Text(StatusUi.Instance, "ratingPopupText"));
            Assert.Equal(2.02f, SaveDataBridge.CurrentRating, 3);
            Assert.Equal("Lv.1", Text(StatusUi.Instance, "shopLvText"));
            Assert.Equal(0.1f, ((UnityEngine.UI.Image)Engine.GetField(StatusUi.Instance, "shopExpGauge")).fillAmount, 3);
            // Serving the order removes its kitchen row.
            Assert.Empty(monitor.GetComponentsInChildren<KitchenMonitorLaneUi>());

            // Both compare equal to null once destroyed: the bag after the handover and the
            // customer after walking out.
            Assert.True(Engine.RunUntil(() => bag == null && customer == null, 900));
            Assert.Equal(LaneStatus.Available, lane.CurrentStatus);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WrongBagIsGivenBackAndTheShutterStaysOpenWhileTheLaneIsBusy()
        {
            BuildShop();
            PressShutter();
            Engine.RunSeconds(2f);
            Assert.Equal("09:03", DayTimeManager.Instance.CurrentTimeString);
            Assert.True(Engine.RunUntil(() => lane.CurrentStatus == LaneStatus.PendingConfirmation, 900));
            var customer = Customer;

            // Another customer finds no free lane and walks out.
            CustomerController passer = null;
            // With the lane taken, another customer is expected to go to Leaving; the loop keeps
            // the first such customer it finds.
            Assert.True(Engine.RunUntil(() => (passer = All<CustomerController>().FirstOrDefault(c => c != customer && c.CurrentState == CustomerState.Leaving)) != null, 900));
            Assert.True(Engine.RunUntil(() => passer == null, 600));
            // A customer who leaves without ordering is not counted, so the total stays at 1.
            Assert.Equal(1, (int)main.Game.totalCustomer);

            Engine.RunUntil(() => shutter.IsEnable);
            // Closing is tried once the shutter is enabled again and is still refused, leaving the
            // shop open.
            PressShutter();
            Assert.True(main.Game.isShopOpen);
            Assert.Equal("You can't close the shop while customers are still here.", CenterMsg);

            Accept();
            var ordered = lane.CurrentOrder.requestedOrderItems[0];
            int cash = SaveDataBridge.CurrentCash;
            // Any menu item other than the first requested one makes the bag wrong; the comparison
            // is by reference with the asset the lane holds.
            var bag = HandOverBag(Resources.LoadAll<OrderMenuItem>("OrderMenu").First(i => i != ordered));
            Engine.Step();
            Assert.Equal("This doesn't match the order.", CenterMsg);
            // A wrong bag costs 0.05 and pays nothing: 2 - 0.05 = 1.95.
            Assert.Equal("-0.05", Text(StatusUi.Instance, "ratingPopupText"));
            Assert.Equal(1.95f, SaveDataBridge.CurrentRating, 3);
            Assert.Equal(cash, (int)SaveDataBridge.CurrentCash);
            // The lane is freed at once and the customer leaves, while the bag stays unlocked so
            // it can be taken back.
            Assert.Equal(LaneStatus.Available, lane.CurrentStatus);
            Assert.Equal(CustomerState.Leaving, customer.CurrentState);
            Assert.False(bag.isLocked);

            Use(bag);
            Assert.Same(bag.GetComponent<GrabbableItem>(), Held);
            // Taking the bag back empties the bag drop.
            Assert.Null(submitPos.submittedPaperBag);

            Assert.True(Engine.RunUntil(() => customer == null, 600));
            Engine.RunUntil(() => shutter.IsEnable);
            // With the customer gone, closing succeeds and the prompt returns to opening.
            PressShutter();
            Assert.False(main.Game.isShopOpen);
            Assert.Equal("tool.shutter_open", shutter.GetComponent<ItemStatus>().InteractKey);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void RejectionsAndTimeOutsLowerTheRatingAndClearTheScreens()
        {
            BuildShop();
            var balance = ResourceManager.Instance.CurrentGameBalance;
            // Two-second limits and one-second arrivals keep the three failures short; they are
            // set on the balance object ResourceManager hands out, before the shop is opened.
            balance.confirmTimeLimit = 2f;
            balance.waitTimeLimit = 2f;
            balance.comingShopInterval = balance.minComingShopInterval = 1f;
            var orderDisplay = (GameObject)Engine.GetField(register, "orderDisplayRoot");

            // Refused with the cancel key at the register.
            WaitForOrder();
            var customer = Customer;
            // The cancel key refuses the order, hides the order display, removes the kitchen row
            // and plays one sound on the register.
            Use(register, "CancelAction");
            Assert.Equal(CustomerState.Leaving, customer.CurrentState);
            Assert.Equal("-0.05", Text(StatusUi.Instance, "ratingPopupText"));
            Assert.False(orderDisplay.activeSelf);
            Assert.Empty(monitor.GetComponentsInChildren<KitchenMonitorLaneUi>());
            Assert.Single(((AudioSource)Engine.GetField(register, "audioSource")).playedClips);

            // Left unconfirmed past the confirmation limit.
            Assert.True(Engine.RunUntil(() => lane.CurrentStatus == LaneStatus.PendingConfirmation, 900));
            customer = Customer;
            // 2.1 seconds passes the 2-second confirmation limit.
            Engine.RunSeconds(2.1f);
            Assert.Equal(CustomerState.Leaving, customer.CurrentState);
            Assert.False(orderDisplay.activeSelf);

            // Accepted but not served within the order's limit.
            Assert.True(Engine.RunUntil(() => lane.CurrentStatus == LaneStatus.PendingConfirmation, 900));
            customer = Customer;
            Accept();
            // Right after acceptance the 2-second wait limit shows as 00:01.
            Assert.Equal("00:01", Text(monitor.GetComponentInChildren<KitchenMonitorLaneUi>(), "timeRemainText"));
            Engine.RunSeconds(2f);
            Assert.Equal(CustomerState.Leaving, customer.CurrentState);
            Assert.Equal(LaneStatus.Available, lane.CurrentStatus);
            Assert.False(orderDisplay.activeSelf);
            Assert.Empty(monitor.GetComponentsInChildren<KitchenMonitorLaneUi>());

            // Three losses of 0.05 from 2 give 1.85 and a day's change of -0.15; all three
            // customers count, refused or not, unlike the passer in the wrong-bag test.
            Assert.Equal(1.85f, SaveDataBridge.CurrentRating, 3);
            Assert.Equal(-0.15f, main.Game.ratingChangeInDay, 3);
            Assert.Equal(3, (int)main.Game.totalCustomer);
            Assert.Empty(Engine.Exceptions);
        }

        // Only a gain is checked, against the clamped rating: reaching 4 unlocks one achievement,
        // a gain clamped at 5 the other, and a loss while at 4 or more unlocks none.
        [Fact]
        public void RatingGainsReachingFourAndFiveUnlockTheirAchievements()
        {
            GameMain.Start();
            SaveDataBridge.CurrentRating = 4.5f;
            SaveDataBridge.AddRating(-0.05f);
            Assert.Empty(GameMain.Achievements);

            SaveDataBridge.CurrentRating = 3.99f;
            // 3.99 + 0.02 = 4.01 reaches 4.
            SaveDataBridge.AddRating(0.02f);
            Assert.Equal(new[] { "fourstar_shop" }, GameMain.Achievements);
            // 4.01 + 1 = 5.01 is clamped to 5, which unlocks the five-star achievement as well.
            SaveDataBridge.AddRating(1f);
            Assert.Equal(5f, (float)SaveDataBridge.CurrentRating);
            Assert.Equal(new[] { "fivestar_shop", "fourstar_shop" }, GameMain.Achievements);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OrdersTakeUnlockedItemsLedByARiceBallInCountsFromTheLevelsWeights()
        {
            BuildShop();
            var orders = CustomerOrderManager.Instance;
            var unlocked = new[] { "OnigiriPlain", "OnigiriUme", "Water" };
            var counts = new int[4];
            // Fixed seed for UnityEngine.Random, so the draws and the counts below are the same on
            // every run.
            Random.InitState(12);
            // 60 draws at level 1, where every order has one item, then 300 at level 6, tallied by
            // item count in counts[1] to counts[3].
            foreach (var (lv, draws) in new[] { (1, 60), (6, 300) })
            {
                main.Game.shopLvOnDayStart = lv;
                for (int i = 0; i < draws; i++)
                {
                    var items = orders.GenerateRandomOrder().requestedOrderItems;
                    Assert.Equal(OrderMenuItemType.Onigiri, items[0].itemType);
                    // Only the three unlocked items may appear, led by a rice ball.
                    Assert.All(items, item => Assert.Contains(item.name, unlocked));
                    if (lv == 1) Assert.Single(items);
                    else counts[items.Count]++;
                }
            }
            // Weights 3, 4, 3 at level 6 and above.
            Assert.InRange(counts[1], 65, 115);
            // Weights 3, 4, 3 out of 10 expect 90, 120 and 90 of 300 draws; each range allows 25
            // either way.
            Assert.InRange(counts[2], 95, 145);
            Assert.InRange(counts[3], 65, 115);
            // Every ordered item is recorded: 60 from level 1 plus counts[1] + 2 × counts[2] + 3 ×
            // counts[3] from level 6, and with counts[1] = 300 - counts[2] - counts[3] this is 360
            // + counts[2] + 2 × counts[3].
            Assert.Equal(360 + counts[2] + 2 * counts[3], main.Game.GetItemOrderServeStats().Sum(s => s.ordered));
        }
    }
}
