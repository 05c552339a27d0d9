/*
 * Unit tests that pin the tuner's rules and error paths to exact numbers. A small in-memory Shop
 * wires a wallet, an ownership store and a checkout service over one save, the way the controller
 * does. The checkout tests then read back the balance, owned keys, upgrade levels, persist calls
 * and raised results after each cart. The other tests each build their own catalog, store, save
 * backend, economy config, or a TestWorld scene for the session and adapter. Every TestWorld is
 * disposed by its using statement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QualeVo.RCCP.Tuner;
using UnityEngine;
using Xunit;

namespace RCCPTuner.Tests
{
    /// <summary>The rules and error paths the jobs rest on: checkout, ladders, ownership, saves, prices, session, adapter.</summary>
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this sets Debug.Muted before every test.
        /// </summary>
        public RuleTests() { Debug.Muted = true; }

        /// <summary>
        /// A save backend held in one string. Setting FailWrites makes Write throw IOException and
        /// leave Payload unchanged. Delete nulls Payload, so Exists then reports false.
        /// </summary>
        private sealed class MemoryBackend : IRCCPT_SaveBackend
        {
            public string Payload;
            public bool FailWrites;
            public string Read() => Payload;
            public void Write(string json) { if (FailWrites) throw new IOException("disk full"); Payload = json; }
            public void Delete() => Payload = null;
            public bool Exists() => Payload != null;
        }

        /// <summary>The checkout's collaborators over an in-memory save, as the controller wires them.</summary>
        private sealed class Shop
        {
            /// <summary>
            /// The wallet and the ownership store both read and write this one save, so a
            /// purchase's charge and its ownership land in the same data.
            /// </summary>
            public readonly RCCPT_SaveSystem Save = new RCCPT_SaveSystem(new MemoryBackend());
            public readonly RCCPT_Wallet Wallet;
            public readonly RCCPT_OwnershipStore Owned;
            public readonly RCCPT_CheckoutService Checkout;
            public readonly RCCPT_EconomyConfig Economy = ScriptableObject.CreateInstance<RCCPT_EconomyConfig>();
            /// <summary>
            /// Read through a lambda at every checkout, so a test can switch the economy off after
            /// the service is built.
            /// </summary>
            public bool EconomyOn = true;
            /// <summary>
            /// Counts calls to the persist callback the service receives, so a test can tell
            /// whether a checkout saved.
            /// </summary>
            public int Persists;
            /// <summary>
            /// Holds each result raised by OnCheckoutAttempt, in order, including failures.
            /// </summary>
            public readonly List<RCCPT_PurchaseResult> Events = new List<RCCPT_PurchaseResult>();

            /// <summary>
            /// The balance is set through the wallet before the service exists, so no checkout
            /// event or persist is counted for it.
            /// </summary>
            public Shop(int balance)
            {
                Wallet = new RCCPT_Wallet(Save);
                Owned = new RCCPT_OwnershipStore(Save);
                Wallet.SetBalance(balance);
                // GetEffectivePrice is passed as a method group, so later changes to
                // Economy.globalPriceMultiplier affect the prices checkout charges.
                Checkout = new RCCPT_CheckoutService(Wallet, Owned, Economy.GetEffectivePrice, () => EconomyOn, () => Persists++);
                Checkout.OnCheckoutAttempt += Events.Add;
            }

            /// <summary>
            /// Checks out under vehicle id "car", the id the upgrade tests use to set and read
            /// levels.
            /// </summary>
            public RCCPT_PurchaseResult Buy(params RCCPT_CartEntry[] cart) => Checkout.ExecuteCheckout(cart, "car");
        }

        /// <summary>
        /// A Paint entry with only an ownership key and a raw price. Slot and key are enough for
        /// the checkout's global ownership check.
        /// </summary>
        private static RCCPT_CartEntry Item(string key, int price) =>
            new RCCPT_CartEntry { slot = RCCPT_CartSlot.Paint, ownershipKey = key, price = price };

        /// <summary>
        /// An Engine upgrade entry that moves from one level to another. The checkout compares
        /// fromLevel with the owned level for "car".
        /// </summary>
        private static RCCPT_CartEntry Engine(int from, int to, int price) =>
            new RCCPT_CartEntry { slot = RCCPT_CartSlot.UpgradeEngine, upgradeKind = RCCPT_UpgradeKind.Engine, fromLevel = from, targetLevel = to, price = price };

        // ------------------------------------------------------------------ checkout

        [Fact]
        public void Checkout_EmptyCartIsInvalidEvenBeforeTheEconomyGate()
        {
            // Both an empty cart and a null cart give Invalid while the economy is off, so cart
            // validity is checked before the economy gate. Each attempt raises one event.
            var shop = new Shop(1000) { EconomyOn = false };
            Assert.Equal(RCCPT_PurchaseResult.Invalid, shop.Buy());
            Assert.Equal(RCCPT_PurchaseResult.Invalid, shop.Checkout.ExecuteCheckout(null, "car"));
            Assert.Equal(new[] { RCCPT_PurchaseResult.Invalid, RCCPT_PurchaseResult.Invalid }, shop.Events);
        }

        [Fact]
        public void Checkout_EconomyOffRefusesWithoutSpendingOrOwning()
        {
            // EconomyDisabled leaves the balance, ownership and persist count unchanged.
            var shop = new Shop(1000) { EconomyOn = false };
            Assert.Equal(RCCPT_PurchaseResult.EconomyDisabled, shop.Buy(Item("paint:red", 100)));
            Assert.Equal(1000, shop.Wallet.Balance);
            Assert.False(shop.Owned.IsOwnedGlobal("paint:red"));
            Assert.Equal(0, shop.Persists);
        }

        [Fact]
        public void Checkout_OneOwnedEntryFailsTheWholeCart()
        {
            var shop = new Shop(1000);
            shop.Owned.MarkOwnedGlobal("paint:red");
            // The owned entry also carries a bad price: ownership is checked first, so it reads AlreadyOwned.
            Assert.Equal(RCCPT_PurchaseResult.AlreadyOwned, shop.Buy(Item("wheels:wheel_0", 300), Item("paint:red", -1)));
            // The unowned wheel in the same cart is not bought either: one failing entry rejects
            // the whole cart before any charge.
            Assert.Equal(1000, shop.Wallet.Balance);
            Assert.False(shop.Owned.IsOwnedGlobal("wheels:wheel_0"));
            Assert.Equal(0, shop.Persists);
        }

        /// <summary>
        /// Supplies three bad entries: a null entry, an empty ownership key and a negative price.
        /// </summary>
        public static IEnumerable<object[]> MalformedEntries() => new[]
        {
            new object[] { null },
            new object[] { Item("", 100) },
            new object[] { Item("paint:red", -5) },
        };

        [Theory]
        [MemberData(nameof(MalformedEntries))]
        public void Checkout_MalformedEntryIsInvalidAndSpoilsTheCart(RCCPT_CartEntry bad)
        {
            // The valid wheel comes first, so the expected untouched balance and ownership show
            // that the whole cart is checked before anything is spent or marked.
            var shop = new Shop(1000);
            Assert.Equal(RCCPT_PurchaseResult.Invalid, shop.Buy(Item("wheels:wheel_0", 100), bad));
            Assert.Equal(1000, shop.Wallet.Balance);
            Assert.False(shop.Owned.IsOwnedGlobal("wheels:wheel_0"));
        }

        [Theory]
        [InlineData(1, 3, RCCPT_PurchaseResult.Invalid)]   // stale cart: fromLevel no longer the owned level
        [InlineData(2, 6, RCCPT_PurchaseResult.Invalid)]   // past the top level
        [InlineData(2, 2, RCCPT_PurchaseResult.Invalid)]   // not above what is owned
        [InlineData(2, 5, RCCPT_PurchaseResult.Success)]
        public void Checkout_UpgradeMustStartAtTheOwnedLevelAndEndAboveItAtMostFive(int from, int to, RCCPT_PurchaseResult expected)
        {
            // The owned Engine level is 2. Only the 2→5 row succeeds; it charges the entry's 1000
            // once (50000 − 1000 = 49000) and sets the level straight to the target. The other
            // rows leave level 2 and the full balance.
            var shop = new Shop(50000);
            shop.Owned.SetVehicleUpgradeLevel("car", RCCPT_UpgradeKind.Engine, 2);
            Assert.Equal(expected, shop.Buy(Engine(from, to, 1000)));
            bool ok = expected == RCCPT_PurchaseResult.Success;
            Assert.Equal(ok ? to : 2, shop.Owned.GetVehicleUpgradeLevel("car", RCCPT_UpgradeKind.Engine));
            Assert.Equal(ok ? 49000 : 50000, shop.Wallet.Balance);
        }

        [Fact]
        public void Checkout_InsufficientFundsSpendsAndMarksNothingButAnExactBalanceBuys()
        {
            // The raw total is 400 + 600 = 1000 against a balance of 999, one credit short.
            // Nothing is persisted on failure.
            var shop = new Shop(999);
            RCCPT_CartEntry[] cart = { Item("paint:red", 400), Engine(0, 1, 600) };
            Assert.Equal(RCCPT_PurchaseResult.InsufficientFunds, shop.Buy(cart));
            Assert.Equal(999, shop.Wallet.Balance);
            Assert.False(shop.Owned.IsOwnedGlobal("paint:red"));
            Assert.Equal(0, shop.Owned.GetVehicleUpgradeLevel("car", RCCPT_UpgradeKind.Engine));
            Assert.Equal(0, shop.Persists);

            // After one credit is earned, the balance equals the total exactly and the cart buys,
            // ending at 0. Persist runs once, for the success only.
            shop.Wallet.Earn(1);
            Assert.Equal(RCCPT_PurchaseResult.Success, shop.Buy(cart));
            Assert.Equal(0, shop.Wallet.Balance);
            Assert.True(shop.Owned.IsOwnedGlobal("paint:red"));
            Assert.Equal(1, shop.Owned.GetVehicleUpgradeLevel("car", RCCPT_UpgradeKind.Engine));
            Assert.Equal(1, shop.Persists);
            Assert.Equal(new[] { RCCPT_PurchaseResult.InsufficientFunds, RCCPT_PurchaseResult.Success }, shop.Events);
        }

        [Fact]
        public void Checkout_ChargesTheEffectiveTotalNotTheRawPrices()
        {
            var shop = new Shop(2000);
            shop.Economy.globalPriceMultiplier = 1.5f;
            Assert.Equal(RCCPT_PurchaseResult.InsufficientFunds, shop.Buy(Item("paint:red", 800), Item("wheels:wheel_0", 600)));  // 1200 raw, 2100 effective
            // Alone, the paint costs 800 × 1.5 = 1200 effective, leaving 2000 − 1200 = 800. The
            // failed cart before it charged nothing.
            Assert.Equal(RCCPT_PurchaseResult.Success, shop.Buy(Item("paint:red", 800)));
            Assert.Equal(800, shop.Wallet.Balance);
        }

        [Fact]
        public void Checkout_ZeroTotalIsFreeOwnsTheItemsAndLeavesTheBalance()
        {
            // A zero multiplier makes every effective price 0. The cart then reports Free rather
            // than Success, still marks both keys owned, and still persists once, even with a zero
            // balance.
            var shop = new Shop(0);
            shop.Economy.globalPriceMultiplier = 0f;
            Assert.Equal(RCCPT_PurchaseResult.Free, shop.Buy(Item("paint:red", 800), Item("wheels:wheel_0", 0)));
            Assert.Equal(0, shop.Wallet.Balance);
            Assert.True(shop.Owned.IsOwnedGlobal("paint:red"));
            Assert.True(shop.Owned.IsOwnedGlobal("wheels:wheel_0"));
            Assert.Equal(1, shop.Persists);
        }

        // ------------------------------------------------------------------ upgrade ladder

        [Fact]
        public void Ladder_SumsTheRungsAboveTheOwnedLevelOfThatKind()
        {
            // With the catalog's default price arrays, 1→3 sums the rungs for levels 2 and 3. 4→5
            // is the single level-5 Speed rung. A target below the owned level gives 0, not an
            // error.
            var upgrades = ScriptableObject.CreateInstance<RCCPT_UpgradeCatalog>();
            Assert.Equal(6000 + 10000, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Engine, 1, 3));
            Assert.Equal(1800 + 3600 + 6000 + 9000 + 13000, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Brake, 0, 5));
            Assert.Equal(17500, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Speed, 4, 5));
            Assert.Equal(0, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Handling, 3, 2));
        }

        [Fact]
        public void Ladder_AMissingOrUnpricedRungIsNeverFree()
        {
            var upgrades = ScriptableObject.CreateInstance<RCCPT_UpgradeCatalog>();
            // Rung n is read at index n − 1. Any rung in the range that is missing, priced 0 or in
            // a null array makes the ladder price −1. For example, 1→3 on {1000, 0, 3000} meets
            // the 0 at level 2, while 2→3 reads only 3000.
            Assert.Equal(-1, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Engine, 4, 6));
            upgrades.handlingPrices = new[] { 1000, 0, 3000 };
            Assert.Equal(-1, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Handling, 1, 3));
            Assert.Equal(3000, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Handling, 2, 3));
            Assert.Equal(-1, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Handling, 2, 4));
            upgrades.speedPrices = null;
            Assert.Equal(-1, upgrades.GetLadderPrice(RCCPT_UpgradeKind.Speed, 0, 1));
        }

        [Fact]
        public void Ladder_DescriptionIsByLevelAndEmptyOutOfRangeOrUnfilled()
        {
            // Descriptions are also indexed level − 1. A null slot and the levels 0 and 6 all read
            // as an empty string, as does Engine level 1 on a fresh catalog.
            var upgrades = ScriptableObject.CreateInstance<RCCPT_UpgradeCatalog>();
            upgrades.speedDescriptions = new[] { "one", null, "three", "four", "five" };
            Assert.Equal("one", upgrades.GetDescription(RCCPT_UpgradeKind.Speed, 1));
            Assert.Equal("five", upgrades.GetDescription(RCCPT_UpgradeKind.Speed, 5));
            Assert.Equal("", upgrades.GetDescription(RCCPT_UpgradeKind.Speed, 2));
            Assert.Equal("", upgrades.GetDescription(RCCPT_UpgradeKind.Speed, 0));
            Assert.Equal("", upgrades.GetDescription(RCCPT_UpgradeKind.Speed, 6));
            Assert.Equal("", upgrades.GetDescription(RCCPT_UpgradeKind.Engine, 1));
        }

        // ------------------------------------------------------------------ ownership

        [Fact]
        public void Ownership_UpgradeLevelsClampToZeroToFivePerVehicleAndNeedAnId()
        {
            // Writing 7 stores 5 and writing −1 stores 0. The write under an empty vehicle id is
            // dropped, and reads for that id or an unknown vehicle return 0.
            var store = new RCCPT_OwnershipStore(new RCCPT_SaveSystem(new MemoryBackend()));
            store.SetVehicleUpgradeLevel("a", RCCPT_UpgradeKind.Brake, 7);
            store.SetVehicleUpgradeLevel("a", RCCPT_UpgradeKind.Speed, -1);
            store.SetVehicleUpgradeLevel("", RCCPT_UpgradeKind.Brake, 3);
            Assert.Equal(5, store.GetVehicleUpgradeLevel("a", RCCPT_UpgradeKind.Brake));
            Assert.Equal(0, store.GetVehicleUpgradeLevel("a", RCCPT_UpgradeKind.Speed));
            Assert.Equal(0, store.GetVehicleUpgradeLevel("b", RCCPT_UpgradeKind.Brake));
            Assert.Equal(0, store.GetVehicleUpgradeLevel("", RCCPT_UpgradeKind.Brake));
        }

        [Fact]
        public void Ownership_GlobalKeysAreKeptOnceAndEmptyKeysAreNeverOwned()
        {
            // Marking the same key twice stores it once and raises OnOwnershipChanged once. The
            // empty key is ignored, and a null key reads as not owned.
            var save = new RCCPT_SaveSystem(new MemoryBackend());
            var store = new RCCPT_OwnershipStore(save);
            int changes = 0;
            store.OnOwnershipChanged += () => changes++;
            store.MarkOwnedGlobal("neon:neon_blue_glow");
            store.MarkOwnedGlobal("neon:neon_blue_glow");
            store.MarkOwnedGlobal("");
            Assert.Equal(new[] { "neon:neon_blue_glow" }, save.Data.globalOwned);
            Assert.Equal(1, changes);
            Assert.False(store.IsOwnedGlobal(null));
        }

        [Fact]
        public void Ownership_PaintFinishIsClampedAndKeptInOneRecordPerVehicle()
        {
            // The second call for "a" replaces the first record instead of adding one. Metallic
            // and smoothness clamp to 0–1, clearcoat to 0–2 (3 → 2), and a null finish id is
            // stored as "". The empty vehicle id adds no record, and an unknown vehicle reads
            // null.
            var save = new RCCPT_SaveSystem(new MemoryBackend());
            var store = new RCCPT_OwnershipStore(save);
            store.SetVehiclePaintFinish("a", true, 0.3f, 0.3f, 0.3f, "finish_matte");
            store.SetVehiclePaintFinish("a", true, 1.5f, -0.2f, 3f, null);
            store.SetVehiclePaintFinish("", true, 1f, 1f, 1f, "finish_chrome");
            RCCPT_VehicleFinishRecord record = Assert.Single(save.Data.vehicleFinishes);
            Assert.Equal((1f, 0f, 2f, ""), (record.metallic, record.smoothness, record.clearcoat, record.finishId));
            Assert.Null(store.GetVehiclePaintFinish("b"));
        }

        // ------------------------------------------------------------------ saves

        [Fact]
        public void Saves_EmptyKeyOrFileNameFallsBackToTheDefaultSlot()
        {
            // An empty PlayerPrefs key or file name makes each backend write under its DefaultKey
            // or DefaultFileName. The file goes in the TestWorld's data path.
            using var w = new TestWorld();
            new RCCPT_PlayerPrefsBackend("").Write("{\"balance\":5}");
            new RCCPT_JsonFileBackend("").Write("{\"balance\":6}");
            Assert.Equal("{\"balance\":5}", PlayerPrefs.GetString(RCCPT_PlayerPrefsBackend.DefaultKey));
            Assert.Equal("{\"balance\":6}", File.ReadAllText(Path.Combine(w.DataPath, RCCPT_JsonFileBackend.DefaultFileName)));
        }

        [Fact]
        public void Saves_AnUnreadableOrUnwritableSaveFileStartsFreshWithoutThrowing()
        {
            using var w = new TestWorld();
            // A directory stands where the save file belongs, so the file backend can neither read
            // nor write it.
            Directory.CreateDirectory(Path.Combine(w.DataPath, "rules_save.json"));   // a folder where the file should be
            var save = new RCCPT_SaveSystem(new RCCPT_JsonFileBackend("rules_save.json"));
            // The failed read starts the save with fresh data. The Persist and Wipe that follow
            // must not throw or log an error, as the empty w.Errors shows.
            Assert.Equal(0, save.Data.balance);
            save.Data.balance = 70;
            save.Persist();
            save.Wipe();
            Assert.Equal(0, save.Data.balance);
            Assert.Empty(w.Errors);
        }

        [Fact]
        public void Saves_AFailingBackendWriteIsSwallowedAndWipeResetsMemoryAndBackend()
        {
            var backend = new MemoryBackend { Payload = "{\"balance\": 900}" };
            var save = new RCCPT_SaveSystem(backend);
            // Writes fail only after construction, so the save is built before any write can
            // throw.
            backend.FailWrites = true;
            save.Data.balance = 50;
            // The failed write is swallowed. Memory keeps 50 and the backend keeps the old JSON,
            // so memory and backend now disagree until Wipe.
            save.Persist();
            Assert.Equal(50, save.Data.balance);
            Assert.Equal("{\"balance\": 900}", backend.Payload);
            // Wipe deletes the backend's payload and resets the in-memory data to defaults.
            save.Wipe();
            Assert.Null(backend.Payload);
            Assert.Equal(0, save.Data.balance);
        }

        // ------------------------------------------------------------------ prices

        [Fact]
        public void Economy_EffectivePriceKeepsFreeFreeRoundsToTheNearestCreditAndNeverGoesNegative()
        {
            var economy = ScriptableObject.CreateInstance<RCCPT_EconomyConfig>();
            economy.globalPriceMultiplier = 1.25f;
            // 1500 × 1.25 = 1875 exactly. 999 × 1.25 rounds to the nearest credit, 1249, rather
            // than truncating.
            Assert.Equal(1875, economy.GetEffectivePrice(1500));
            Assert.Equal(1249, economy.GetEffectivePrice(999));     // 1248.75
            // A zero or negative raw price stays 0, and a negative multiplier turns a positive
            // price into 0 instead of a negative charge.
            Assert.Equal(0, economy.GetEffectivePrice(0));
            Assert.Equal(0, economy.GetEffectivePrice(-400));
            economy.globalPriceMultiplier = -2f;
            Assert.Equal(0, economy.GetEffectivePrice(100));
        }

        [Fact]
        public void Economy_FormatPlacesTheSymbolAndGroupsThousandsAsConfigured()
        {
            var economy = ScriptableObject.CreateInstance<RCCPT_EconomyConfig>();
            // The defaults give the symbol "$" before the amount, with comma thousands separators.
            Assert.Equal("$1,234,567", economy.Format(1234567));
            economy.useThousandsSeparator = false;
            Assert.Equal("$1234567", economy.Format(1234567));
            economy.useThousandsSeparator = true;
            economy.symbolBeforeAmount = false;
            economy.currencySymbol = "CR";
            // With the symbol after the amount, a space separates the two.
            Assert.Equal("1,000 CR", economy.Format(1000));
        }

        // ------------------------------------------------------------------ session

        private static Color BodyColor(TestWorld w) =>
            w.Scene.Car.transform.Find("Body").GetComponent<MeshRenderer>().sharedMaterial.GetColor("_BaseColor");

        /// <summary>
        /// Builds a new entry on each call. Its colorPayload is both the color the click previews
        /// and the color the assertions expect on the body.
        /// </summary>
        private static RCCPT_CartEntry RedPaint() => new RCCPT_CartEntry
        {
            slot = RCCPT_CartSlot.Paint, category = RCCPT_Category.Paint, entryId = "paint_D90D0D",
            price = 800, colorPayload = new Color(0.85f, 0.05f, 0.05f), ownershipKey = "paint:paint_D90D0D",
        };

        [Fact]
        public void Session_HoverAndClickAreRefusedOutsideBrowsing()
        {
            using var w = new TestWorld();
            RCCPT_TunerSession session = w.Scene.Controller.Session;
            Color stock = BodyColor(w);
            // In checkout review, Hover and Click neither preview nor add to the cart. Player.Run
            // advances time before the body color is read.
            session.EnterCheckoutReview();
            session.Hover(RedPaint());
            session.Click(RedPaint());
            Player.Run(0.3f);
            Assert.Equal(stock, BodyColor(w));
            Assert.Equal(0, session.Cart.Count);

            // Back in browsing, the same click is accepted.
            session.LeaveCheckoutReview();
            session.Click(RedPaint());
            Assert.Equal(1, session.Cart.Count);
            // Close(false) does not empty the cart, but a click after closing is refused, so the
            // count stays 1.
            session.Close(false);
            session.Click(new RCCPT_CartEntry { slot = RCCPT_CartSlot.Wheels, price = 100, ownershipKey = "wheels:wheel_0" });
            Assert.Equal(1, session.Cart.Count);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Session_CloseRevertsPreviewsOnlyWhenDiscarding(bool discard)
        {
            using var w = new TestWorld();
            RCCPT_TunerSession session = w.Scene.Controller.Session;
            Color stock = BodyColor(w);
            // A click in browsing previews the paint on the body as well as adding it to the cart.
            session.Click(RedPaint());
            Player.Run(0.3f);
            Assert.Equal(RedPaint().colorPayload, BodyColor(w));
            // Discarding restores the stock color, while keeping leaves the preview on the body.
            // Either way the session reaches Closed, and the customizer loadout's paint alpha
            // stays 0.
            session.Close(discard);
            Player.Run(0.3f);
            Assert.Equal(discard ? stock : RedPaint().colorPayload, BodyColor(w));
            Assert.Equal(RCCPT_TunerSession.State.Closed, session.CurrentState);
            Assert.Equal(0f, w.Scene.Car.Customizer.GetLoadout().paint.a);
        }

        // ------------------------------------------------------------------ adapter

        private static RCCPT_CustomizerAdapter Adapter(TestWorld w)
        {
            // Runs the world's "close" command before binding a new adapter to the scene's car.
            w.Do("close");
            var adapter = new RCCPT_CustomizerAdapter();
            adapter.Bind(w.Scene.Car);
            return adapter;
        }

        [Fact]
        public void Adapter_OutOfRangeWheelSpoilerAndSirenIndicesAreIgnoredWithOneWarningEach()
        {
            using var w = new TestWorld();
            RCCPT_CustomizerAdapter adapter = Adapter(w);
            var warnings = new List<string>();
            // Keeps only messages logged with type "Warning".
            void Collect(string type, string message) { if (type == "Warning") warnings.Add(message); }
            // Debug.LogReceived is a static event, so the handler is removed in finally, even when
            // a call throws.
            Debug.LogReceived += Collect;
            try
            {
                adapter.PreviewWheel(3);
                adapter.PreviewWheel(3);
                adapter.CommitWheel(7);
                adapter.PreviewSpoiler(2);
                adapter.CommitSpoiler(2);
                adapter.PreviewSiren(9);
                adapter.CommitSiren(9);
            }
            finally { Debug.LogReceived -= Collect; }
            // Seven out-of-range calls give six warnings: the second PreviewWheel(3) adds none.
            Assert.Equal(6, warnings.Count);
            // After the ignored calls the first wheel collider's radius reads 0.33f, the spoiler
            // and siren show none, the loadout indices stay −1, and nothing is saved under the
            // customizer's save file name.
            Assert.Equal(0.33f, w.Scene.Car.AllWheelColliders[0].WheelCollider.radius);
            string car = w.Scene.DescribeCar();
            Assert.Contains("spoiler: none  siren: none", car);
            RCCP_CustomizationLoadout loadout = w.Scene.Car.Customizer.GetLoadout();
            Assert.Equal((-1, -1, -1), (loadout.wheel, loadout.spoiler, loadout.siren));
            Assert.False(PlayerPrefs.HasKey(w.Scene.Car.Customizer.saveFileName));
        }

        [Fact]
        public void Adapter_DecalOrNeonMaterialNotInTheVehiclesArraysIsNotCommitted()
        {
            using var w = new TestWorld();
            RCCPT_CustomizerAdapter adapter = Adapter(w);
            RCCP_Customizer customizer = w.Scene.Car.Customizer;
            // A copy of decals[0] with another name is not one of the vehicle's array entries, so
            // neither commit changes a loadout index.
            Material foreign = new Material(customizer.DecalManager.decals[0]) { name = "Foreign" };
            adapter.CommitDecal(RCCPT_DecalLocation.Front, foreign);
            adapter.CommitNeon(foreign);
            Assert.Equal(-1, customizer.GetLoadout().decalIndexFront);
            Assert.Equal(-1, customizer.GetLoadout().neonIndex);
            Assert.Contains("decals: front decal_Null", w.Scene.DescribeCar());
            Assert.Contains("neon: none", w.Scene.DescribeCar());

            // Materials taken from the vehicle's own arrays commit as their array indices, 1 and
            // 2.
            adapter.CommitDecal(RCCPT_DecalLocation.Front, customizer.DecalManager.decals[1]);
            adapter.CommitNeon(customizer.NeonManager.neons[2]);
            Assert.Equal((1, 2), (customizer.GetLoadout().decalIndexFront, customizer.GetLoadout().neonIndex));
        }

        [Fact]
        public void Adapter_SupportsPaintFinishOnlyWhenAPainterMaterialCarriesFinishProperties()
        {
            using var w = new TestWorld();
            RCCPT_CustomizerAdapter adapter = Adapter(w);
            // Support is judged from this painter's paintMaterial. Swapping its shader flips the
            // answer without rebinding the adapter.
            RCCP_VehicleUpgrade_Paint painter = w.Scene.Car.Customizer.PaintManager.paints[0];
            Assert.True(adapter.SupportsPaintFinish());
            // A shader carrying only "_BaseColor" and "_OutlineWidth" is reported as not
            // supporting a finish.
            painter.paintMaterial = new Material(new Shader("Foreign/Toon", "_BaseColor", "_OutlineWidth")) { name = "Toon" };
            Assert.False(adapter.SupportsPaintFinish());
            // A shader with "_Color" and "_Glossiness" is reported as supporting a finish.
            painter.paintMaterial = new Material(new Shader("Legacy/Specular", "_Color", "_Glossiness")) { name = "Legacy" };
            Assert.True(adapter.SupportsPaintFinish());
        }
    }
}
