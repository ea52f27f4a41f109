// The PC - the monitor and its pages, the market with its cart, the delivery truck and its
// boxes, bank loans, and the music page.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact builds the PC corner with StartGame and then drives it with the same taps and
    /// button presses a player would use. Members such as main, Engine, Use, Text, CenterMsg, Held
    /// and ResetSession are not declared here, so they come from GameMainTest.
    /// </summary>
    public class PcTests : GameMainTest
    {
        PcMonitorUi ui;
        PcMonitorInteractable monitor;
        MarketPage market;
        DeliveryManager delivery;
        BankLoanPage bank;
        BgmManager bgm;
        Slider volume;
        /// <summary>
        /// pages holds Desktop, Market, Bank and Music in that order, so pages[0] is the desktop.
        /// bankPages holds Plans, Confirm and Complete, and the loan fact checks which index is
        /// active after each step.
        /// </summary>
        GameObject[] pages, bankPages;
        /// <summary>
        /// The twenty drop points in row-major order, five to a row. A delivered box appears as the
        /// first child of one of them.
        /// </summary>
        Transform[] drops;
        LoanConfirmButton accept;
        /// <summary>
        /// Keyed by each StoreItemData asset name, such as "Rice" or "MetalTrays". A second
        /// StartGame in the same fact overwrites each entry under the same key.
        /// </summary>
        readonly Dictionary<string, StoreItem> items = new Dictionary<string, StoreItem>();
        /// <summary>
        /// Plan rows are keyed by planId, playlist buttons by playlist asset name and page buttons
        /// by enum value. All are filled in StartGame.
        /// </summary>
        readonly Dictionary<string, LoanPlanUiItem> plans = new Dictionary<string, LoanPlanUiItem>();
        readonly Dictionary<string, PlaylistUiItem> playlists = new Dictionary<string, PlaylistUiItem>();
        readonly Dictionary<PcMonitorUi.Page, PcPageChangeButton> pageButtons = new Dictionary<PcMonitorUi.Page, PcPageChangeButton>();


        [Fact]
        public void BuyingSuppliesOnThePcBringsBoxesThatOpenAndGiveTheirItems()
        {
            StartGame();
            Use(monitor);
            Assert.True(ui.isActive);
            Assert.True(GeneralGameManager.IsLockControl);
            Assert.Equal("09:00", Text(ui, "timeText"));

            pageButtons[PcMonitorUi.Page.Market].OnPressed();
            Assert.True(market.gameObject.activeSelf);
            // A page button hides the desktop page while it shows the chosen one.
            Assert.False(pages[0].activeSelf);
            items["Rice"].Add();
            items["Rice"].Add();
            items["Nori"].Add();
            // One step lets the market rebuild its rows. There are two rows because both Rice
            // presses share one. Worked: rice is 2 × 2,500 = 5,000, plus 600 of nori, which gives
            // 5,600.
            Engine.Step();
            Assert.Equal(2, market.cartItemList.Count);
            Assert.Equal("￥5,000", Text(market.cartItemList[0].GetComponent<CartItem>(), "subTotalText"));
            Assert.Equal("Total: ￥5,600", Text(market, "basketPriceText"));

            main.Tap("MarketPurchase");
            // Cash starts at 100,000, so the purchase leaves 94,400, and the same 5,600 counts
            // toward the day's spending.
            Assert.Equal(100000 - 5600, (int)SaveDataBridge.CurrentCash);
            Assert.Equal(5600, (int)main.Game.useCashInDay);
            Assert.Empty(market.cartItemList);
            var truck = (GameObject)Engine.GetField(delivery, "truckObj");
            Assert.True(delivery.isDeliveryActive && truck.activeSelf);
            // Runs the engine until the truck has finished, with 60 * 30 as the bound. A false
            // result means the delivery never ended and fails the fact.
            Assert.True(Engine.RunUntil(() => !delivery.isDeliveryActive, 60 * 30));
            // There is one box per unit bought, not per row: two rice and one nori give three
            // boxes on three drop points.
            var boxes = drops.Where(d => d.childCount > 0).Select(d => d.GetChild(0).GetComponent<DeliveryBox>()).ToArray();
            Assert.Equal(3, boxes.Length);

            // The open PC locks control, as checked earlier, so it is closed before the box is
            // used.
            main.Tap("CancelAction");
            Assert.False(ui.isActive);
            // SubInteract opens the box where it stands. The following Interact takes the supply
            // out into the player's hand and leaves the box empty.
            Use(boxes[0], "SubInteract");
            Assert.True(boxes[0].isOpen);
            main.Tap("Interact");
            Assert.True(boxes[0].isEmpty);
            Assert.Equal("Tool_RiceBag", Held.GetComponent<SavableObject>().toolData.name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StoreItemsShowPriceKeepCoolUnlockLevelAndSoldOutAtTheirLimit()
        {
            StartGame();
            // Two trays were bought on an earlier day: two of the limit of four are left.
            SaveDataBridge.AddPurchasedItemCount(items["MetalTrays"].storeItemData, 2);
            OpenPc(PcMonitorUi.Page.Market);
            // This is the unit price, and the cart subtotals and totals in the other facts are
            // multiples of it.
            Assert.Equal("￥2,500", Text(items["Rice"], "priceText"));
            Assert.False(((GameObject)Engine.GetField(items["Rice"], "keepCoolObj")).activeSelf);
            Assert.True(((GameObject)Engine.GetField(items["Syake"], "keepCoolObj")).activeSelf);
            Assert.Equal("Unlocks at shop Lv 2", Text(items["Syake"], "disabledText"));
            // The salmon is locked at the starting shop level, so Add is refused and no row
            // appears.
            items["Syake"].Add();
            Assert.Empty(market.cartItemList);

            // There are three presses against two remaining. The third is refused, so the amount
            // stops at 2.
            for (int i = 0; i < 3; i++) items["MetalTrays"].Add();
            Assert.Equal(2, (int)items["MetalTrays"].amount);
            main.Tap("MarketPurchase");
            // 2 from earlier plus 2 bought makes 4. That reaches the limit, and the label turns to
            // "Sold out".
            Assert.Equal(4, (int)SaveDataBridge.GetPurchasedItemCount(items["MetalTrays"].storeItemData));
            Assert.Equal("Sold out", Text(items["MetalTrays"], "disabledText"));
            items["MetalTrays"].Add();
            Assert.Equal(0, (int)items["MetalTrays"].amount);
            // The purchase count lives in the save data, so it survives a save and a reload.
            SaveDataBridge.SaveGame();
            Assert.True(SaveDataBridge.LoadGame());
            Assert.Equal(4, (int)SaveDataBridge.GetPurchasedItemCount(items["MetalTrays"].storeItemData));

            // At shop level 2 the salmon opens on the next visit.
            SaveDataBridge.CurrentExp = 100;
            // The unlock shows on the next visit, so the PC is closed and reopened after the
            // experience is raised.
            main.Tap("CancelAction");
            OpenPc(PcMonitorUi.Page.Market);
            items["Syake"].Add();
            Assert.Single(market.cartItemList);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CartRowsFollowAddAndRemoveAndAFullCartRefusesMore()
        {
            StartGame();
            OpenPc(PcMonitorUi.Page.Market);
            // Six rows totalling 5 + 5 + 3 + 3 + 3 + 1 = 20 units, the same count as the drop
            // points built in StartGame. At that count the cart reports full.
            foreach (var (name, n) in new[] { ("OnigiriPacks", 5), ("PaperBags", 5), ("Rice", 3), ("Nori", 3), ("Umeboshi", 3), ("Water", 1) })
            {
                for (int i = 0; i < n; i++) items[name].Add();
            }
            Assert.True(market.IsCartFull);
            Assert.Equal("Total: ￥16,200", Text(market, "basketPriceText"));
            // One more unit is refused with the full-cart message even for a row already in the
            // cart, so Water stays at 1.
            items["Water"].Add();
            Engine.Step();
            Assert.Equal("The cart is full.", CenterMsg);
            Assert.Equal(1, (int)items["Water"].amount);

            // The rows' buttons: the first row emptied by one and then by all, the others stay in
            // step.
            var row = market.cartItemList[0].GetComponent<CartItem>();
            // Remove takes one unit off the onigiri row (5 to 4) and keeps the row. RemoveAll then
            // drops the row, and the step lets the list rebuild.
            row.Remove();
            Assert.Equal(6, market.cartItemList.Count);
            row.RemoveAll();
            Engine.Step();
            Assert.Equal(5, market.cartItemList.Count);
            // The rows that remain keep the order they were first added in, so index 1 is now
            // Rice, still at 3.
            Assert.Equal(new[] { "PaperBags", "Rice", "Nori", "Umeboshi", "Water" }, market.cartItemList.Select(r => r.GetComponent<CartItem>().storeItem.name));
            Assert.Equal("3", Text(market.cartItemList[1].GetComponent<CartItem>(), "amountText"));
            // Removing Water's single unit drops its row too. Worked: 16,200 minus 800 of water
            // minus five onigiri units gives 13,900, so each onigiri pack costs 300.
            market.cartItemList[4].GetComponent<CartItem>().Remove();
            Assert.Equal(4, market.cartItemList.Count);
            Assert.Equal("Total: ￥13,900", Text(market, "basketPriceText"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PurchaseIsRefusedWithItsMessageAndNothingChanges()
        {
            StartGame();
            OpenPc(PcMonitorUi.Page.Market);
            // spent is captured by the local function below and raised once a purchase goes
            // through. Later refusals then compare against the new day total.
            int spent = 0;
            // Snapshots the cash and the row count, presses purchase, then checks the message and
            // that cash, rows and day spending did not move.
            void Refused(string msg)
            {
                int cash = SaveDataBridge.CurrentCash, rows = market.cartItemList.Count;
                main.Tap("MarketPurchase");
                Assert.Equal(msg, CenterMsg);
                Assert.Equal(cash, (int)SaveDataBridge.CurrentCash);
                Assert.Equal(rows, market.cartItemList.Count);
                Assert.Equal(spent, (int)main.Game.useCashInDay);
            }
            // An empty cart is ignored without a message.
            Refused("");
            Assert.False(delivery.isDeliveryActive);

            // 2,000 is below the rice price of 2,500.
            SaveDataBridge.CurrentCash = 2000;
            items["Rice"].Add();
            Refused("Not enough cash.");

            SaveDataBridge.CurrentCash = 100000;
            items["Rice"].RemoveAll();
            // Water alone costs 800 and starts a delivery. That delivery blocks the next purchase
            // while it runs.
            items["Water"].Add();
            main.Tap("MarketPurchase");
            spent = 800;
            items["Nori"].Add();
            Refused("A delivery is already on its way.");

            // After arrival the boxes still stand on the drop points, and buying stays blocked
            // until they are cleared.
            Assert.True(Engine.RunUntil(() => !delivery.isDeliveryActive, 60 * 30));
            Refused("Carry the delivered boxes inside first.");

            // The water case is opened where it stands: the box goes and the case is free.
            main.Tap("CancelAction");
            // The single water box was the only unit bought and landed on the first drop point.
            var box = drops[0].GetComponentInChildren<DeliveryBox>();
            Use(box, "SubInteract");
            Engine.Step();
            // A destroyed Unity object converts to false, so this asserts that the box is gone.
            Assert.False(box);
            Assert.Equal(0, drops[0].childCount);
            var waterCase = All<SavableObject>().Single(o => o.toolData.name == "Tool_WaterCase");
            // The case stands active at the scene root, no longer inside the box on the drop
            // point.
            Assert.True(waterCase.gameObject.activeInHierarchy && waterCase.transform.parent == null);
            OpenPc(PcMonitorUi.Page.Market);
            // Nori has stayed in the cart through the refused attempts, so this buys it: 100,000
            // minus 800 minus 600.
            main.Tap("MarketPurchase");
            Assert.Equal(100000 - 800 - 600, (int)SaveDataBridge.CurrentCash);
            Assert.True(delivery.isDeliveryActive);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALoanSignedAndAcceptedPaysOutRunsAndIsRepaidInFull()
        {
            StartGame();
            OpenPc(PcMonitorUi.Page.BankLoan);
            var plan = plans["Loan5M_180d"];
            // Worked: 5,000,000 at 5% is 5,250,000 to repay, and 5,250,000 / 180 is 29,166.67,
            // shown as 29,167.
            Assert.Equal(new[] { "Standard loan", "￥5,000,000", "5%", "￥29,167", "180 days" }, new[] { "planNameText", "amountText", "rateText", "dailyText", "termText" }.Select(f => Text(plan, f)));

            plan.OnSignButtonPressed();
            Assert.True(bankPages[1].activeSelf);
            var confirm = bankPages[1].GetComponent<LoanConfirmPage>();
            Assert.Equal("￥29,167", Text(confirm, "dailyText"));
            // Accepting pays out at once: 100,000 + 5,000,000 = 5,100,000 cash, and one active
            // loan that owes 5,250,000.
            accept.OnPressed();
            Assert.Equal(5100000, (int)SaveDataBridge.CurrentCash);
            var loan = Assert.Single(SaveDataBridge.ActiveLoans);
            Assert.Equal(5250000, (int)loan.remainingRepaymentAmount);
            Assert.True(bankPages[2].activeSelf);
            // The Complete page shows first and the plans page returns within 3.1 seconds.
            Engine.RunSeconds(3.1f);
            Assert.True(bankPages[0].activeSelf);
            Assert.Equal("Repaying (180 days left)", Text(plan, "activeLoanStatusText"));
            Assert.False(((GameObject)Engine.GetField(plan, "signButtonObj")).activeSelf);
            // Only the signed plan hides its sign button, and the other plans can still be signed.
            Assert.True(((GameObject)Engine.GetField(plans["Loan1M_30d"], "signButtonObj")).activeSelf);

            // 180 days of repayments pay the whole 5,250,000 and end the loan.
            int paid = 0;
            // Each call takes one day's repayment and returns the amount taken, and 180 calls end
            // this loan. 29,167 × 180 is 5,250,060, so the check accepts any sum at or above the
            // total.
            for (int day = 0; day < 180; day++) paid += SingletonMonoBehaviour<FinanceManager>.Instance.ProcessDailyRepayments();
            Assert.Empty(SaveDataBridge.ActiveLoans);
            Assert.True(paid >= 5250000, paid.ToString());

            // In Korean the confirm page draws the plan's name in the Korean font.
            GeneralGameManager.Instance.SetLang(GeneralGameManager.LanguageType.Korean);
            plans["Loan1M_30d"].OnSignButtonPressed();
            // The language is switched before the next sign press fills the confirm page, so the
            // font follows the new language.
            Assert.Equal(ResourceManager.Instance.krFont, Engine.GetField<TMPro.TextMeshProUGUI>(confirm, "planNameText").font);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PlaylistsSwitchTheMusicUnlessClosingAndTheVolumeIsSaved()
        {
            StartGame();
            OpenPc(PcMonitorUi.Page.BgmControl);
            Assert.Equal("Now playing: No music", Text(ui.bgmControlPage, "currentPlaylistText"));
            // The slider starts at 0.4 in a new game.
            Assert.Equal(0.4f, volume.value, 3);
            // Setting the value raises onValueChanged. That reaches the slider component through
            // the listener added in StartGame, which stores the value in both the save data and
            // the manager.
            volume.value = 0.7f;
            Assert.Equal(0.7f, SaveDataBridge.CurrentBgmVolume, 3);
            Assert.Equal(0.7f, bgm.GetVolume(), 3);

            playlists["Default"].OnPressed();
            Assert.Equal("Default", SaveDataBridge.CurrentBgmPlaylistName);
            Assert.Equal("Now playing: Shop music", Text(ui.bgmControlPage, "currentPlaylistText"));
            var source = (AudioSource)Engine.GetField(bgm, "audioSource");
            // In 2.5 seconds the three Default clips start one after another, and playedClips
            // records each start in order.
            Engine.RunSeconds(2.5f);
            Assert.Equal(new[] { "Shop01", "Shop02", "Shop03" }, source.playedClips.Select(c => c.name));

            // Stopped, the music stays off until it is played again.
            bgm.Stop();
            // After Stop no further clip starts in 2.5 seconds, so the count stays at 3 until
            // Play.
            Engine.RunSeconds(2.5f);
            Assert.False(source.isPlaying);
            Assert.Equal(3, source.playedClips.Count);
            bgm.Play();
            Assert.True(source.isPlaying);

            // The day ends: the closing music plays and only "None" may replace it.
            var clock = SingletonMonoBehaviour<DayTimeManager>.Instance;
            // The clock is set just short of the point where ten running steps bring in the
            // Closing playlist. The saved choice stays Default.
            clock.SetScaledTime(479.9f);
            clock.SetTimeActive(true);
            Engine.Step(10);
            Assert.Equal("Closing", bgm.CurrentPlaylist.playlistId);
            playlists["Relax"].OnPressed();
            Engine.Step();
            Assert.Equal("The music can't be changed while the closing music is playing.", CenterMsg);
            Assert.Equal("Closing", bgm.CurrentPlaylist.playlistId);
            Assert.Equal("Default", SaveDataBridge.CurrentBgmPlaylistName);
            // None is accepted even during the closing music, and it is saved.
            playlists["None"].OnPressed();
            Assert.Equal("None", SaveDataBridge.CurrentBgmPlaylistName);

            // A saved playlist the game does not have: no music, and the page names none.
            SaveDataBridge.CurrentBgmPlaylistName = "Gone";
            SaveDataBridge.SaveGame();
            // The reset and a fresh StartGame load that save. The manager then finds no playlist,
            // and the page shows an empty name after its prefix.
            ResetSession();
            StartGame();
            OpenPc(PcMonitorUi.Page.BgmControl);
            Assert.Null(bgm.CurrentPlaylist);
            Assert.Equal("Now playing: ", Text(ui.bgmControlPage, "currentPlaylistText"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Shared by the facts: uses the monitor as the player would, then presses the button for
        /// one page.
        /// </summary>
        void OpenPc(PcMonitorUi.Page page)
        {
            Use(monitor);
            pageButtons[page].OnPressed();
        }

        // The game scene's PC corner: the monitor on a desk, its canvas with the four pages, the
        // truck with twenty drop points in front of the player, the bank and the music player.
        void StartGame()
        {
            // The data names its box prefab, and the box names its data.
            var boxes = new[] { ("Rice", "Tool_RiceBag"), ("Nori", "Tool_NoriBag"), ("Water", "Tool_WaterCase"), ("MetalTrays", "Tool_MetalTrayStack") }.ToDictionary(p => p.Item1, p => DeliveryPrefab(p.Item1, p.Item2));
            // Only store items whose name matches one of the four box prefabs get their data
            // linked. The other items have no delivery prefab here.
            foreach (var data in Resources.LoadAll<StoreItemData>("StoreItems").Where(d => boxes.ContainsKey(d.name))) Engine.SetField(boxes[data.name], "storeItemData", data);
            // The callback builds the scene objects, and main keeps the running game for taps and
            // checks.
            main = GameMain.Start(() =>
            {
                Kit.Make<DayTimeManager>("DayTimeManager");
                Kit.Make<FinanceManager>("FinanceManager");
                bgm = Kit.Make<BgmManager>("BgmManager");
                // The closing playlist is held apart from allPlayLists, and no page button is made
                // for it.
                Engine.SetField(bgm, "closingMusicPlaylist", Resources.Load<MusicPlaylistData>("Playlists/Closing"));
                Engine.SetField(bgm, "allPlayLists", new[] { "None", "Default", "Relax" }.Select(n => Resources.Load<MusicPlaylistData>("Playlists/" + n)).ToList());

                delivery = Kit.Make<DeliveryManager>("DeliveryManager");
                // A five-wide grid, 0.3 m apart. Worked: i = 7 gives column 2 and row 1, so x =
                // -0.6 + 0.6 = 0 and z = 0.8 + 0.3 = 1.1.
                drops = Enumerable.Range(0, 20).Select(i => Point("Drop" + i, new Vector3(-0.6f + 0.3f * (i % 5), 0f, 0.8f + 0.3f * (i / 5)))).ToArray();
                Engine.SetField(delivery, "boxPosTfs", drops);
                // Three points on z = 4 in the order in, stop and out, 20 m either side of the
                // centre.
                Engine.SetField(delivery, "truckModePosTfs", new[] { Point("TruckIn", new Vector3(-20f, 0f, 4f)), Point("TruckStop", new Vector3(0f, 0f, 4f)), Point("TruckOut", new Vector3(20f, 0f, 4f)) });

                monitor = GameMain.Item("PcMonitor", new Vector3(-1f, 0.8f, 0.6f), typeof(PcMonitorInteractable)).GetComponent<PcMonitorInteractable>();
                ui = Kit.Make<PcMonitorUi>("PcMonitorUi");
                var canvas = Kit.Panel("PcCanvas", ui.transform);
                Engine.SetField(ui, "canvasRoot", canvas);
                // The UI reads the first PlayerInput's actions, so taps such as CancelAction and
                // MarketPurchase reach it.
                Engine.SetField(ui, "inputActions", All<PlayerInput>()[0].actions);
                market = Kit.Make<MarketPage>("MarketPage", canvas.transform);
                bank = Kit.Make<BankLoanPage>("BankLoanPage", canvas.transform);
                var music = Kit.Make<BgmControlPage>("BgmControlPage", canvas.transform);
                pages = new[] { Kit.Panel("Desktop", canvas.transform), market.gameObject, bank.gameObject, music.gameObject };
                // The pages other than the desktop are saved hidden.
                foreach (var page in pages.Skip(1)) page.SetActive(false);
                Engine.SetField(ui, "pageObjects", pages);
                (ui.marketPage, ui.bankLoanPage, ui.bgmControlPage) = (market, bank, music);
                foreach (PcMonitorUi.Page p in Enum.GetValues(typeof(PcMonitorUi.Page)))
                {
                    // One button per enum value, found later by that value in pageButtons.
                    pageButtons[p] = Kit.Make<PcPageChangeButton>("Open" + p, canvas.transform);
                    Engine.SetField(pageButtons[p], "targetPage", p);
                }

                var storeList = new GameObject("StoreList").transform;
                storeList.SetParent(market.transform, false);
                foreach (var data in Resources.LoadAll<StoreItemData>("StoreItems"))
                {
                    // Each row is named by its asset name. market.storeItems takes them in the
                    // order the dictionary holds them.
                    items[data.name] = Kit.Make<StoreItem>(data.name, storeList);
                    items[data.name].storeItemData = data;
                }
                market.storeItems = items.Values.ToArray();
                // The template row sits under its own Cart parent inside the market. It stays
                // inactive and is handed to the market as cartItemOrigin.
                var cartRow = Kit.Make<CartItem>("CartItem", new GameObject("Cart").transform);
                cartRow.transform.parent.SetParent(market.transform, false);
                cartRow.gameObject.SetActive(false);
                Engine.SetField(market, "cartItemOrigin", cartRow.gameObject);

                bankPages = new[] { "Plans", "Confirm", "Complete" }.Select(n => Kit.Panel(n, bank.transform)).ToArray();
                Engine.SetField(bank, "pages", bankPages);
                var confirm = bankPages[1].AddComponent<LoanConfirmPage>();
                Engine.FillReferences(confirm);
                Engine.SetField(bank, "confirmPage", confirm);
                accept = Kit.Make<LoanConfirmButton>("Accept", confirm.transform);
                // Back is the same component with isAcceptButton set false, while Accept keeps its
                // default.
                Engine.SetField(Kit.Make<LoanConfirmButton>("Back", confirm.transform), "isAcceptButton", false);
                foreach (var plan in Resources.LoadAll<LoanPlan>("Loans"))
                {
                    // Plan rows sit on the Plans page, keyed by planId for the loan fact.
                    plans[plan.planId] = Kit.Make<LoanPlanUiItem>(plan.planId, bankPages[0].transform);
                    Engine.SetField(plans[plan.planId], "loanPlan", plan);
                }

                foreach (var n in new[] { "None", "Default", "Relax" })
                {
                    playlists[n] = Kit.Make<PlaylistUiItem>(n, music.transform);
                    // The buttons load the same playlist assets the manager was given, so a press
                    // names a playlist the manager holds.
                    Engine.SetField(playlists[n], "playlistData", Resources.Load<MusicPlaylistData>("Playlists/" + n));
                }
                var slider = Kit.Make<BgmVolumeSlider>("BgmVolume", music.transform);
                volume = (Slider)Engine.GetField(slider, "volumeSlider");
                // Without this listener, setting volume.value in the music fact would not reach
                // the save data or the manager.
                volume.onValueChanged.AddPersistentListener(slider, "OnValueChanged");
            });
        }

        // The box the truck brings for an item, as the Prefabs/Delivery prefabs are made: the box
        // scripts on the root on the item layer with a 0.3 m collider child, open and closed shells,
        // and the supply inside. The water case is opened in place: its box goes and the case stays.
        static DeliveryBox DeliveryPrefab(string name, string tool) => Engine.Prefab("Prefabs/Delivery/" + name, root =>
        {
            GameMain.Item(root, new[] { typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject) });
            var boxCol = root.GetComponentInChildren<BoxCollider>();
            // A 0.3 m cube whose centre is raised 0.15 m, so its base sits at the root's origin.
            boxCol.center = new Vector3(0f, 0.15f, 0f);
            boxCol.size = new Vector3(0.3f, 0.3f, 0.3f);
            // The box root carries its own tool data, separate from the supply's data inside.
            root.GetComponent<SavableObject>().toolData = Resources.Load<ToolData>("Tool_Delivery_" + name);
            var inner = GameMain.Item(tool, Vector3.zero, typeof(ItemStatus), typeof(GrabbableItem), typeof(SavableObject));
            inner.GetComponent<SavableObject>().toolData = Resources.Load<ToolData>(tool);
            // Passing false keeps the supply at the box's own origin rather than at its world
            // position.
            inner.transform.SetParent(root.transform, false);
            var box = root.AddComponent<DeliveryBox>();
            Engine.SetField(box, "innerItemObj", inner);
            // Only the Water box is destroyed on opening. The other boxes remain as emptied shells
            // once Interact takes their supply.
            Engine.SetField(box, "destroyWhenOpenBox", name == "Water");
            Engine.FillReferences(box);
        }).GetComponent<DeliveryBox>();
    }
}
