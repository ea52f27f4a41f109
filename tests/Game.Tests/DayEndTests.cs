// The end of the day - the clock runs out (lights, reflection probe, closing music), the
// shutter closes the shop, the bicycle's checks, the day's report, and the next day saved and the
// scene reloaded.
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DayEndTests : GameMainTest
    {
        /// <summary>
        /// The scene objects the tests drive. StartGame's builder assigns them, and the report's
        /// reload runs that builder again, so after a reload they refer to the rebuilt scene's
        /// objects.
        /// </summary>
        ShopShutter shutter;
        DayEndBicycle bicycle;
        DayCompleteUi report;
        DeliveryManager delivery;
        BgmManager bgm;
        /// <summary>
        /// The report's nine result lines below the title, in the order StartGame lists them. The
        /// first test expects every one of them to be shown once the report has run.
        /// </summary>
        TextMeshProUGUI[] lines;
        CanvasGroup fade;

        /// <summary>
        /// Reads the report's text field of the given name, so the assertions can set expected
        /// strings against field names.
        /// </summary>
        string Line(string field) => Text(report, field);
        /// <summary>
        /// Loads a menu item asset from the OrderMenu resources folder. Passing the same name twice
        /// in one list, as the orders below do, counts as two orders of that item.
        /// </summary>
        static OrderMenuItem Menu(string name) => Resources.Load<OrderMenuItem>("OrderMenu/" + name);

        [Fact]
        public void TheClockRunsOutTheShopClosesAndTheBicycleEndsTheDayIntoTheNextOne()
        {
            StartGame();
            var clock = DayTimeManager.Instance;
            var lamp = All<LightChangeByTime>()[0];
            var probe = All<ReflectionProbe>()[0];
            // A rice bag holding 3000 is the scene's only savable object. After the reload it must
            // come back at this spot with the same amount.
            var bag = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tools/RiceBag"), new Vector3(1.5f, 0f, -1f), Quaternion.Euler(0f, 90f, 0f)).GetComponent<SavableObject>();
            bag.Amount = 3000;

            // The first use opens the shop; the second, after the clock runs out, closes it.
            Use(shutter);
            Assert.True(main.Game.IsShopOpenAndOpenTime);
            // The day's customers, as the registers count them.
            var game = main.Game;
            // The report reads these counters: two customers, three items ordered, three menu
            // items of which two are served, 3000 in sales, 210 water ticks and 600 electric
            // ticks.
            game.AddTotalCustomer();
            game.AddTotalCustomer();
            game.AddTotalOrderItems(3);
            game.AddOrderedItems(new[] { Menu("OnigiriUme"), Menu("GreenTea"), Menu("OnigiriUme") });
            game.AddServedItems(new[] { Menu("OnigiriUme"), Menu("GreenTea") });
            game.AddCashStats(3000);
            // The stats feed the report, while AddCash changes the saved cash. Both are needed for
            // the cash asserted after the report to include the 3000.
            SaveDataBridge.AddCash(3000);
            for (int i = 0; i < 210; i++) game.AddWaterUseTime();
            for (int i = 0; i < 600; i++) game.AddElectricUseTime();

            // 16:00 is 280 s into the 480 s day: the lamp turns on; at 19:00 the probe is half faded.
            // The clock is moved on as the debug panel does, near each time.
            clock.SetScaledTime(279.5f);
            // Running one second from 279.5 passes the 280 s mark, so the clock shows 16:00 and
            // the lamp switches both its material and its light on.
            Engine.RunSeconds(1f);
            Assert.Equal("16:00", clock.CurrentTimeString);
            Assert.Equal("lightOnMat", Engine.GetField<MeshRenderer>(lamp, "targetMeshRenderer").sharedMaterial.name);
            Assert.True(Engine.GetField<Light>(lamp, "targetLight").enabled);
            // Since 280 s is 7 hours past 09:00, an hour lasts 40 s and 19:00 falls at 400 s,
            // which 399.5 plus half a second reaches.
            clock.SetScaledTime(399.5f);
            Engine.RunSeconds(0.5f);
            Assert.Equal(0.5f, probe.intensity, 2);
            // Three seconds from 479 run past the 480 s end. The clock stops at 21:00, the probe
            // has faded to 0, and the closing playlist plays its first clip.
            clock.SetScaledTime(479f);
            Engine.RunSeconds(3f);
            Assert.False(clock.isDayTimeActive);
            Assert.Equal("21:00", clock.CurrentTimeString);
            Assert.Equal(0f, probe.intensity, 3);
            Assert.Equal("Closing", bgm.CurrentPlaylist.playlistId);
            Assert.Equal("Closing01", Engine.GetField<AudioSource>(bgm, "audioSource").clip.name);

            Use(shutter);
            Assert.False(game.isShopOpen);
            main.LookAt(bicycle);
            // The shop is closed and nothing else blocks the day's end, so holding Interact on the
            // bicycle for 0.8 s shows the report at once.
            main.Hold("Interact", 0.8f);
            Assert.True(report.isShow);
            // After 2.5 s all nine result lines are shown.
            Engine.RunSeconds(2.5f);
            Assert.All(lines, l => Assert.True(l.gameObject.activeSelf));
            // Profit is sales less every charge: 3000 - 800 - 3 - 410 - 0 = 1787. Supply cost
            // stays 0 because the only cash stat was a positive 3000.
            Assert.Equal(new[] { "Day 1 results", "2", "3", "￥3,000", "-￥0", "-￥800", "-￥3", "-￥410", "-￥0", "+￥1,787" },
                new[] { "titleText", "totalCustomerText", "totalOrderItemsText", "totalSalesText", "supplyCostText", "rentalFeeText", "waterBillText", "utilityBillText", "loanRepaymentText", "dailyProfitText" }.Select(Line));
            // Each row reads served / ordered. The plum rice ball was ordered twice and served
            // once.
            Assert.Equal(new[] { "Pickled plum rice ball: 1 / 2", "Green tea: 1 / 1" }, OrderRows());
            // With no loan and no unlocks, the repayment row and the unlock list stay hidden.
            Assert.False(Engine.GetField<GameObject>(report, "repaymentObj").activeSelf);
            Assert.False(Engine.GetField<GameObject>(report, "unlockItemRoot").activeSelf);
            // The charges are already paid when the report shows: 800 + 3 + 410 = 1213, taken from
            // 100000 + 3000.
            Assert.Equal(100000 + 3000 - 1213, (int)SaveDataBridge.CurrentCash);

            // The result's button: the day is saved, the screen fades and the scene comes again.
            report.NextDay();
            var header = SaveDataBridge.GetAllSaveDataHeaders()[0];
            Assert.Equal((1, (int)GameDifficulty.Normal), (header.currentDays, header.currentDifficulty));
            // After 0.55 s the fade is fully opaque.
            Engine.RunSeconds(0.55f);
            Assert.Equal(1f, fade.alpha, 2);
            // Once the old GameMain is destroyed, Unity's null check makes !game true. The rebuilt
            // scene's game must then be active within 600 steps.
            Assert.True(Engine.RunUntil(() => !game && main.Game.isGameActive, 600));
            Engine.Step(5);
            Assert.Equal(1, (int)SaveDataBridge.CurrentDays);
            Assert.Equal(100000 + 3000 - 1213, (int)SaveDataBridge.CurrentCash);
            // The new day starts at 09:00 with the Default playlist, not the closing one.
            Assert.Equal("09:00", DayTimeManager.Instance.CurrentTimeString);
            Assert.Equal("Default", bgm.CurrentPlaylist.playlistId);
            // Exactly one savable object comes back: the rice bag, in place and still holding
            // 3000.
            var restored = Assert.Single(All<SavableObject>());
            Assert.Equal(new Vector3(1.5f, 0f, -1f), restored.transform.position);
            Assert.Equal(3000, (int)restored.Amount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheBicycleRefusesWithItsMessageWhileHoldingOpenDeliveringOrABoxIsOutside()
        {
            // The truck's box for rice, as Prefabs/Delivery names it.
            Engine.Prefab("Prefabs/Delivery/Rice");
            StartGame();
            // Tries to end the day on the bicycle and expects this message in the center with no
            // report. The test meets each blocking condition in turn, clearing the one before it.
            void Refused(string msg)
            {
                main.LookAt(bicycle);
                main.Hold("Interact", 0.8f);
                Assert.Equal(msg, CenterMsg);
                Assert.False(report.isShow);
            }
            // A rice ball in front of the player; its name key supplies the name in the first
            // message.
            var onigiri = GameMain.Item("Onigiri", new Vector3(0f, 0f, 1.2f), typeof(ItemStatus), typeof(GrabbableItem));
            onigiri.GetComponent<ItemStatus>().NameKey = "item.onigiri.name";
            Use(onigiri);
            Assert.NotNull(Held);
            Refused("You can't end the day while holding Rice ball. Put it down first.");
            // Putting it down clears the hold, so the open shop becomes the next refusal.
            PutDown(new Vector3(0.3f, 0f, 1.5f));
            Assert.Null(Held);

            // This use opens the shop, which is now the only thing blocking the day's end.
            Use(shutter);
            Refused("Close the shop before ending the day.");
            // Four seconds run before the shutter is used again to close the shop.
            Engine.RunSeconds(4f);
            Use(shutter);
            Assert.False(main.Game.isShopOpen);

            // One rice order is sent, and the bicycle refuses while the truck is on its way.
            delivery.AddDeliveryItem(Resources.Load<StoreItemData>("StoreItems/Rice"));
            delivery.StartDelivery();
            Refused("You can't end the day while a delivery is on its way.");
            // The delivery ends within 60 * 30 steps. Its box is then left outside, which brings
            // the last refusal.
            Assert.True(Engine.RunUntil(() => !delivery.isDeliveryActive, 60 * 30));
            Refused("Carry the delivery boxes inside before ending the day.");
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheReportChargesRentBillsAndLoansShowsALossAndTheUnlocksAndTheNextDayKeepsThem()
        {
            StartGame();
            var game = main.Game;
            var finance = FinanceManager.Instance;
            // Each loan adds its amount to the cash; the cash asserted below counts the two
            // together as 6000000.
            finance.TakeOutLoan(Resources.Load<LoanPlan>("Loans/Loan1M_30d"));
            finance.TakeOutLoan(Resources.Load<LoanPlan>("Loans/Loan5M_180d"));
            // The short loan is on its last day.
            SaveDataBridge.ActiveLoans[0].remainingDays = 1;
            // Supplies bought, and exp from the day's orders: 175 reaches level 2.
            game.AddCashStats(-5600);
            // As in the first test, the stats feed the report and AddCash moves the saved cash.
            // The negative 5600 shows as supply cost.
            SaveDataBridge.AddCash(-5600);
            game.AddExpStats(175);
            SaveDataBridge.AddExp(175);

            main.LookAt(bicycle);
            main.Hold("Interact", 0.8f);
            Engine.RunSeconds(3.5f);
            // The loss adds every charge with no sales: 5600 + 800 + 0 + 400 + 63167 = 69967.
            // Utilities charge 400 here even with no electric use.
            Assert.Equal(new[] { "￥0", "-￥5,600", "-￥800", "-￥0", "-￥400", "-￥63,167", "-￥69,967" },
                new[] { "totalSalesText", "supplyCostText", "rentalFeeText", "waterBillText", "utilityBillText", "loanRepaymentText", "dailyProfitText" }.Select(Line));
            // A loan repayment shows its row, unlike in the first test.
            Assert.True(Engine.GetField<GameObject>(report, "repaymentObj").activeSelf);
            // The loan on its last day is paid off and removed. The other loan counts down from
            // 180 to 179.
            var loan = Assert.Single(SaveDataBridge.ActiveLoans);
            Assert.Equal(("Loan5M_180d", 179), (loan.loanPlanId, (int)loan.remainingDays));
            // The loans' 6000000 on top of 100000, less the supplies, 1200 for rent and utilities
            // (800 + 400), and the 63167 repayment.
            int cash = 100000 + 6000000 - 5600 - 1200 - 63167;
            Assert.Equal(cash, (int)SaveDataBridge.CurrentCash);
            // No orders were taken, so no order rows are shown.
            Assert.Empty(OrderRows());
            var unlocked = All<UnlockUiItem>().Where(u => u.gameObject.activeSelf)
                .Select(u => Text(u, "itemNameText"));
            // The names are sorted before comparing, so only which items level 2 unlocks is
            // checked, not their order on screen.
            Assert.Equal(new[] { "Charcoal", "Frozen salmon fillets", "Green tea (case)", "Simmered kelp" }, unlocked.OrderBy(n => n));

            // The next day's level gauge shows a half of level 2 (100 to 250 exp).
            report.NextDay();
            // As in the first test, the old game must be destroyed and the rebuilt one active
            // within 600 steps.
            Assert.True(Engine.RunUntil(() => !game && main.Game.isGameActive, 600));
            Engine.Step(5);
            Assert.Equal(cash, (int)SaveDataBridge.CurrentCash);
            Assert.Single(SaveDataBridge.ActiveLoans);
            var status = StatusUi.Instance;
            Assert.Equal("Lv.2", Text(status, "shopLvText"));
            // The gauge shows the share of level 2's span reached: (175 - 100) / (250 - 100) =
            // 0.5.
            Assert.Equal(0.5f, Engine.GetField<UnityEngine.UI.Image>(status, "shopExpGauge").fillAmount, 3);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Only active rows count. Each row reads "name: count" from its two text fields, in the
        /// order All returns them.
        /// </summary>
        string[] OrderRows() => All<OrderStatsUiItem>().Where(r => r.gameObject.activeSelf)
            .Select(r => Text(r, "itemNameText") + ": " + Text(r, "orderCountText")).ToArray();

        // The game scene's day-end corner, registered as "GameMain" so the report's reload builds it
        // again: the clock with a lamp and a reflection probe, the music, a small PC for its music
        // page, the truck's drop point, the shutter and the bicycle in front of the player, the
        // result screen, the fade, the finances and the tutorial.
        void StartGame()
        {
            // The data names the prefab, so the prefab is there before the data loads.
            Engine.Prefab("Prefabs/Tools/RiceBag", root => root.AddComponent<SavableObject>()).GetComponent<SavableObject>().toolData = Resources.Load<ToolData>("Tool_RiceBag");
            // GameMain.Start runs the builder to make the scene under the name "GameMain". That
            // name is how the reload finds the builder, so every field assigned inside it is set
            // again.
            main = GameMain.Start(() =>
            {
                Kit.Make<DayTimeManager>("DayTimeManager");
                Kit.Make<LightChangeByTime>("Lamp");
                Kit.Make<ReflectionProbe>("Probe").gameObject.AddComponent<ReflectionProbeIntensityFadeByTime>();
                bgm = Kit.Make<BgmManager>("BgmManager");
                // This is the playlist that plays once the day's clock runs out, as the first test
                // asserts.
                Engine.SetField(bgm, "closingMusicPlaylist", Resources.Load<MusicPlaylistData>("Playlists/Closing"));
                Engine.SetField(bgm, "allPlayLists", new[] { "None", "Default", "Relax" }.Select(n => Resources.Load<MusicPlaylistData>("Playlists/" + n)).ToList());
                Kit.Make<CustomerOrderManager>("CustomerOrderManager");
                Kit.Make<FinanceManager>("FinanceManager");

                // The PC gets a canvas, its input actions, and its market and music pages, both
                // hidden. Its pages are listed in the order desktop, market, bank, music.
                var pc = Kit.Make<PcMonitorUi>("PcMonitorUi");
                var canvas = Kit.Panel("PcCanvas", pc.transform);
                Engine.SetField(pc, "canvasRoot", canvas);
                Engine.SetField(pc, "inputActions", All<UnityEngine.InputSystem.PlayerInput>()[0].actions);
                pc.marketPage = Kit.Make<MarketPage>("MarketPage", canvas.transform);
                pc.bgmControlPage = Kit.Make<BgmControlPage>("BgmControlPage", canvas.transform);
                pc.marketPage.gameObject.SetActive(false);
                pc.bgmControlPage.gameObject.SetActive(false);
                Engine.SetField(pc, "pageObjects", new[] { Kit.Panel("Desktop", canvas.transform), pc.marketPage.gameObject, Kit.Panel("Bank", canvas.transform), pc.bgmControlPage.gameObject });

                delivery = Kit.Make<DeliveryManager>("DeliveryManager");
                // One drop point for boxes, and the truck's three positions in the order in, stop,
                // out.
                Engine.SetField(delivery, "boxPosTfs", new[] { new GameObject("Drop").transform });
                Engine.SetField(delivery, "truckModePosTfs", new[] { "TruckIn", "TruckStop", "TruckOut" }.Select(n => new GameObject(n).transform).ToArray());

                // Shutter and bicycle stand side by side, 0.5 to either side of center, so LookAt
                // can aim at either one.
                shutter = GameMain.Item("Shutter", new Vector3(0.5f, 0.8f, 1f), typeof(ItemStatus), typeof(ShopShutter)).GetComponent<ShopShutter>();
                bicycle = GameMain.Item("Bicycle", new Vector3(-0.5f, 0.8f, 1f), typeof(ItemStatus), typeof(DayEndBicycle)).GetComponent<DayEndBicycle>();

                report = Kit.Make<DayCompleteUi>("DayCompleteUi");
                Engine.SetField(report, "canvasRoot", Kit.Panel("ResultCanvas", report.transform));
                // The nine result fields are taken from the report itself. The same objects become
                // its resultTextObjects, so the tests check what the report shows.
                lines = new[] { "totalCustomerText", "totalOrderItemsText", "totalSalesText", "supplyCostText", "rentalFeeText", "waterBillText", "utilityBillText", "loanRepaymentText", "dailyProfitText" }
                    .Select(f => Engine.GetField<TextMeshProUGUI>(report, f)).ToArray();
                Engine.SetField(report, "resultTextObjects", lines.Select(l => l.gameObject).ToArray());
                var table = Engine.GetField<GameObject>(report, "orderServeTableObj");
                // The order table and the unlock list each get a template row under their own
                // parent.
                Engine.SetField(report, "orderServeTableItemOrigin", Kit.Make<OrderStatsUiItem>("OrderRow", table.transform).gameObject);
                var unlocks = Engine.GetField<GameObject>(report, "unlockItemRoot");
                Engine.SetField(report, "unlockUiItemOrigin", Kit.Make<UnlockUiItem>("UnlockRow", unlocks.transform).gameObject);

                // The fade canvas's CanvasGroup is kept so the first test can check its alpha
                // after NextDay.
                var alpha = Kit.Make<CanvasGroupAlpha>("FadeCanvas");
                fade = Engine.GetField<CanvasGroup>(alpha, "canvasGroup");
                Engine.SetField(Kit.Make<ScreenFade>("ScreenFade"), "canvasAlpha", alpha);

                var tutorial = Kit.Make<TutorialManager>("TutorialManager");
                // The tutorial gets its first-day and end-of-day sequences.
                Engine.SetField(tutorial, "initialTutorialSequence", Resources.Load<TutorialSequence>("Tutorial/FirstDay"));
                Engine.SetField(tutorial, "endOfDayTutorialSequence", Resources.Load<TutorialSequence>("Tutorial/EndOfDay0"));
            }, "GameMain");
            // The shop music chosen on the PC's music page.
            bgm.ChangePlaylist(Resources.Load<MusicPlaylistData>("Playlists/Default"));
        }
    }
}
