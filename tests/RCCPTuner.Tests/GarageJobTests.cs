/*
 * Each test builds a fresh TestWorld, disposed at the end, with the garage already open, and
 * drives it three ways: text commands through Do (click, hover, exit, slide, wait, open, close,
 * add), direct Player pointer calls, and the controller's, session's and ownership's public
 * methods. It then reads back overlay texts, card price labels, the car body's material, the first
 * wheel's radius, engine torque and the customizer's loadout. The starting values the assertions
 * rely on are a $25,000 balance, stock paint #BFBFC7, 420 NM torque at engine level 0, wheel
 * radius 0.33 and an empty cart. Waits advance play time so that fades, rolling balances and
 * camera moves finish before values are read. Restart is used to check what a purchase leaves
 * behind once the world comes back.
 */
using System.Linq;
using QualeVo.RCCP.Tuner;
using Showroom;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RCCPTuner.Tests
{
    /// <summary>
    /// Jobs 1-11 of JOBS.md played in the showroom as a player (pointer input on the overlay) or the
    /// game's code (the controller's public calls) would, asserting on what the player or the save
    /// sees; then a few rules those jobs rest on.
    /// </summary>
    public class GarageJobTests
    {
        /// <summary>
        /// Body colour before anything is bought, in the form ShowroomConsole.Rgb produces. Tests
        /// compare against it to show that a preview, a staged item or a discard was reverted.
        /// </summary>
        const string StockPaint = "#BFBFC7";

        static GameObject Find(string name) => ShowroomConsole.Find(name);
        static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;
        /// <summary>
        /// Card objects are named Card_ plus the catalog id, such as paint_D90D0D, wheel_0,
        /// engine_lv2 or spoiler_-1. Clicking wheel_-1 and spoiler_-1 takes the part off the car.
        /// </summary>
        static RCCPT_ItemCard Card(string id) => Find("Card_" + id).GetComponent<RCCPT_ItemCard>();
        /// <summary>
        /// The price label also carries status: a formatted price, or IN CART, EQUIPPED or OWNED,
        /// as the assertions below expect.
        /// </summary>
        static string Price(string id) => Card(id).priceText.text;
        static Material Body(TestWorld w) => w.Scene.Car.transform.Find("Body").GetComponent<MeshRenderer>().sharedMaterial;
        /// <summary>
        /// Reads the shared material's _BaseColor, so it shows hover previews and staged paint as
        /// well as equipped paint.
        /// </summary>
        static string Paint(TestWorld w) => ShowroomConsole.Rgb(Body(w).GetColor("_BaseColor"));
        /// <summary>
        /// Only the first wheel collider is read. Tests expect 0.33 on stock wheels, 0.34 with
        /// wheel_0 and 0.38 while wheel_2 is previewed.
        /// </summary>
        static float Radius(TestWorld w) => w.Scene.Car.AllWheelColliders[0].WheelCollider.radius;
        /// <summary>
        /// 420 at engine level 0, and each level adds 6% of that: level 1 gives 445.2, level 2
        /// gives 470.4 and level 3 gives 495.6 (420 × 1.18).
        /// </summary>
        static float Torque(TestWorld w) => w.Scene.Car.Engine.maximumTorqueAsNM;
        /// <summary>
        /// Tests treat this loadout as the kept state: bought and equipped items appear in it,
        /// while staged or previewed ones do not.
        /// </summary>
        static RCCP_CustomizationLoadout Saved(TestWorld w) => w.Scene.Car.Customizer.GetLoadout();
        static int CartCount(TestWorld w) => w.Scene.Controller.Session.Cart.Count;
        static RCCPT_UIAudio Audio() => Object.FindAnyObjectByType<RCCPT_UIAudio>();
        static string Toast() => Text("ToastBox/Message");
        static void Category(TestWorld w, string category) { w.Do("click Category_" + category); w.Do("wait 0.3"); }
        /// <summary>
        /// The 1 s wait lets the shown balance finish rolling. Job09 shows it sits between the old
        /// and new values right after a change.
        /// </summary>
        static void Checkout(TestWorld w) { w.Do("click CartButton"); w.Do("click Checkout"); w.Do("wait 1"); }

        /// <summary>
        /// Checks both directions at once. When open, control, engine, damage, HUD, dashboard and
        /// gameplay camera are all off and the garage camera is Camera.main. When closed, each of
        /// them is on again.
        /// </summary>
        static void AssertGarageState(TestWorld w, bool open)
        {
            RCCP_CarController car = w.Scene.Car;
            Assert.Equal(open, RCCPT_TunerController.IsActive);
            Assert.Equal(!open, car.canControl);
            Assert.Equal(!open, car.Engine.engineRunning);
            Assert.Equal(!open, car.Damage.enabled);
            Assert.Equal(!open, w.Scene.Hud.dashboard.activeSelf);
            Assert.Equal(!open, w.Scene.Hud.gameObject.activeSelf);
            Assert.Equal(!open, w.Scene.GameplayCamera.gameObject.activeSelf);
            Assert.Equal(open ? "RCCPT_GarageCamera" : "GameplayCamera", Camera.main.name);
        }

        // ------------------------------------------------------------------ jobs

        [Fact]
        public void Job01_OpenGarage_ParksCar_TakesOverCameraAndHud_ShowsOverlayWithIntroAndMusic()
        {
            using var w = new TestWorld();   // openOnStart opened it
            // After 1.5 s the intro fades and music fade-in are over, so steady-state values can
            // be checked.
            w.Do("wait 1.5");
            AssertGarageState(w, open: true);
            Assert.Equal(55f, RCCPT_CameraDirector.ActiveDirector.GarageCamera.fieldOfView, 0);   // Overview shot
            // Paint is the active category on opening: its rail button carries the theme accent,
            // and the red paint card shows $800.
            Assert.Equal(w.Scene.Controller.Theme.accent, Find("Category_Paint").GetComponent<Image>().color);
            Assert.Equal("$800", Price("paint_D90D0D"));
            Assert.Equal(0.55f, Audio().musicSource.volume, 2);

            w.Do("close"); w.Do("wait 1");
            // Reopening through the controller and advancing a single Player.Step catches the
            // intro mid-play: the top bar is still fading in, the stats panel has not started, and
            // the music has only begun to fade in.
            w.Scene.Controller.OpenGarage(w.Scene.Car);
            Player.Step();
            Assert.True(w.Scene.UI.contentRoot.activeInHierarchy);
            Assert.True(Find("TopBar").GetComponent<CanvasGroup>().alpha < 1f);   // intro plays, staggered
            Assert.Equal(0f, Find("Stats").GetComponent<CanvasGroup>().alpha);
            Assert.True(Audio().musicSource.isPlaying);
            Assert.True(Audio().musicSource.volume < 0.1f);                        // music fades in
            w.Do("wait 1.5");
            AssertGarageState(w, open: true);
            Assert.Equal(1f, Find("Stats").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0.55f, Audio().musicSource.volume, 2);
        }

        [Fact]
        public void Job02_Exit_ConfirmsStagedWork_StayKeeps_DiscardReverts_CloseRestoresGameplay()
        {
            using var w = new TestWorld();
            w.Do("click Card_paint_D90D0D");
            // With a red paint staged, EXIT asks first. Stay closes the dialog and keeps both the
            // garage and the staged colour.
            w.Do("click ExitButton");
            Assert.Equal("Leave the garage?", Text("Confirm/Title"));
            Assert.Equal("Stay", Text("CancelButton/Label"));
            w.Do("click CancelButton");
            Assert.Null(Find("Confirm"));
            Assert.True(RCCPT_TunerController.IsActive);
            Assert.Equal("#D90D0D", Paint(w));

            w.Do("click ExitButton");
            Assert.Equal("Discard & Leave", Text("ConfirmButton/Label"));
            // Discard & Leave closes the garage at once (checked before any wait) and restores the
            // stock paint, while the overlay itself fades out over the next second.
            w.Do("click ConfirmButton");
            AssertGarageState(w, open: false);
            Assert.Equal(StockPaint, Paint(w));
            Assert.True(w.Scene.UI.contentRoot.GetComponent<CanvasGroup>().alpha < 1f);   // overlay fades out
            w.Do("wait 1");
            Assert.False(w.Scene.UI.contentRoot.activeSelf);
            Assert.False(Audio().musicSource.isPlaying);

            // Nothing staged: EXIT leaves at once; the post-exit opt-ins hand the car over.
            RCCP.SetControl(w.Scene.Car, false);
            // Both are off before the garage reopens, so the true values asserted after EXIT
            // cannot be left over from before opening.
            RCCP.SetEngine(w.Scene.Car, false);
            w.Scene.Controller.enableInputsAfterExit = w.Scene.Controller.startEngineAfterExit = true;
            w.Do("open");
            w.Do("click ExitButton");
            Assert.False(RCCPT_TunerController.IsActive);
            Assert.True(w.Scene.Car.canControl);
            Assert.True(w.Scene.Car.Engine.engineRunning);
        }

        [Fact]
        public void Job03_CategoryRail_OffersSupportedCategoriesWithContent_TintsActive_FramesShot()
        {
            using var w = new TestWorld();
            Color accent = w.Scene.Controller.Theme.accent;
            Category(w, "Wheels");
            // Only the active category's rail button carries the accent. After the camera move,
            // the FrontWheel shot uses a 45 degree field of view, against 55 for the overview.
            Assert.Equal(accent, Find("Category_Wheels").GetComponent<Image>().color);
            Assert.NotEqual(accent, Find("Category_Paint").GetComponent<Image>().color);
            Assert.Equal("$3,000", Price("wheel_0"));
            w.Do("wait 1.5");
            Assert.Equal(45f, RCCPT_CameraDirector.ActiveDirector.GarageCamera.fieldOfView, 0);   // FrontWheel shot

            w.Do("close");
            w.Scene.Car.Customizer.SirenManager.sirens = new RCCP_VehicleUpgrade_Siren[0];   // car can't show sirens
            w.Scene.Controller.Catalogs.neons.entries.Clear();                                // no neon content
            w.Do("wait 1"); w.Do("open");
            // Reopening rebuilds the rail: Siren is left out once the car has no sirens, and Neon
            // once its catalog is empty, while Decal is still offered.
            Assert.Null(Find("Category_Siren"));
            Assert.Null(Find("Category_Neon"));
            Assert.NotNull(Find("Category_Decal"));

            Transform car = w.Scene.Car.transform;                                // the Rear shot frames the same spot
            Category(w, "Speed"); w.Do("wait 1.5");                               // on a car turned to face world X
            Vector3 rearShot = car.InverseTransformPoint(RCCPT_CameraDirector.ActiveDirector.GarageCamera.transform.position);
            w.Do("close"); car.rotation = Quaternion.Euler(0f, 90f, 0f); w.Do("wait 1"); w.Do("open");
            Category(w, "Speed"); w.Do("wait 1.5");
            Vector3 turned = car.InverseTransformPoint(RCCPT_CameraDirector.ActiveDirector.GarageCamera.transform.position);
            // Both camera positions are taken in the car's local space. A match within 0.05 means
            // the shot turned with the car instead of staying at a fixed world spot.
            Assert.True(Vector3.Distance(rearShot, turned) < 0.05f, rearShot + " vs " + turned);
        }

        [Fact]
        public void Job04_HoverCard_PreviewsAfterRest_RevertsOnLeave_UpgradeShowsDescription()
        {
            using var w = new TestWorld();
            Player.Enter(Find("Card_paint_D90D0D"));
            Player.Run(0.05f);
            Assert.Equal(StockPaint, Paint(w));                 // not yet rested
            // By 0.3 s of rest in total, the red preview is on and the card shows its outline.
            // Leaving the card undoes both.
            Player.Run(0.25f);
            Assert.Equal("#D90D0D", Paint(w));
            Assert.True(Card("paint_D90D0D").previewOutline.gameObject.activeSelf);
            w.Do("exit Card_paint_D90D0D");
            Assert.Equal(StockPaint, Paint(w));
            Assert.False(Card("paint_D90D0D").previewOutline.gameObject.activeSelf);

            Category(w, "Engine");
            w.Do("hover Card_engine_lv2");
            // Hovering an upgrade opens the info panel and previews level 2 torque, 470.4 NM (420
            // × 1.12). Leaving closes the panel, returns torque to 420 and stages nothing.
            Assert.Equal("ENGINE - LEVEL 2", Text("InfoPanel/Title"));
            Assert.Equal("Sport engine: more torque across the rev range.", Text("InfoPanel/Body"));
            Assert.Equal(470.4f, Torque(w), 1);
            w.Do("exit Card_engine_lv2");
            Assert.Null(Find("InfoPanel"));
            Assert.Equal(420f, Torque(w), 1);
            Assert.Equal(0, CartCount(w));
        }

        [Fact]
        public void Job05_ClickItem_PricedStagesAndReplacesSlot_FreeEquipsAtOnce()
        {
            using var w = new TestWorld();
            w.Do("click Card_paint_D90D0D");
            // A priced card stages rather than buys: the label turns to IN CART, the badge counts
            // one and the paint shows, yet the balance stays at $25,000.
            Assert.Equal("IN CART", Price("paint_D90D0D"));
            Assert.Equal("1", Text("CartBadge/Count"));
            Assert.Equal("Added to cart: Racing Red  $800", Toast());
            Assert.Equal("#D90D0D", Paint(w));
            Assert.Equal("$25,000", Text("Balance"));

            w.Do("click Card_paint_0D1A59");                    // same slot: replaces the red
            Assert.Equal("1", Text("CartBadge/Count"));
            Assert.Equal("$800", Price("paint_D90D0D"));
            Assert.Equal("IN CART", Price("paint_0D1A59"));
            Assert.Equal("#0D1A59", Paint(w));

            w.Do("click Card_paint_F2F2F2");                    // free: equipped and saved at once
            Assert.Equal("#F2F2F2", Paint(w));
            Assert.Equal("#F2F2F2", ShowroomConsole.Rgb(Saved(w).paint));
            Assert.Equal("EQUIPPED", Price("paint_F2F2F2"));
            Assert.Equal("Equipped.", Toast());
            // The staged blue is gone too: the cart count falls from one to zero and the badge is
            // removed.
            Assert.Null(Find("CartBadge"));
            Assert.Equal(0, CartCount(w));
        }

        [Fact]
        public void Job06_Upgrades_LadderPricesFromOwnedLevel_StatBars_OwnedLevelsReequipFree()
        {
            using var w = new TestWorld();
            Category(w, "Engine");
            // Each level's price is its ladder cost less the cost of the level already owned. From
            // level 0 the ladder is 3,000, 9,000, 19,000, 34,000 and 56,000.
            string[] Prices() => Enumerable.Range(0, 6).Select(l => Price("engine_lv" + l)).ToArray();
            Assert.Equal(new[] { "EQUIPPED", "$3,000", "$9,000", "$19,000", "$34,000", "$56,000" }, Prices());
            w.Do("click Card_engine_lv2");
            w.Do("wait 1");
            // The bar fills by level out of five: level 2 gives 0.4, and level 1 later gives 0.2.
            // The text shows current and previewed torque rounded to whole NM.
            Assert.Equal(0.4f, Find("Stat_Engine/Bar/Fill").GetComponent<Image>().fillAmount, 2);
            Assert.Equal("420 NM > 470 NM", Text("Stat_Engine/Value"));

            Checkout(w);
            Assert.Equal("$16,000", Text("Balance"));
            // Buying level 2 charges 9,000 (25,000 − 9,000 = 16,000), and lower levels become
            // OWNED. Higher cards now cost 19,000 − 9,000 = 10,000, 34,000 − 9,000 = 25,000 and
            // 56,000 − 9,000 = 47,000.
            Assert.Equal(new[] { "OWNED", "OWNED", "EQUIPPED", "$10,000", "$25,000", "$47,000" }, Prices());
            Assert.Equal("470 NM", Text("Stat_Engine/Value"));

            w.Do("click Card_engine_lv1");                      // owned level: free, instant
            w.Do("wait 1");
            // Level 1 gives 445.2 NM (420 × 1.06) and is saved at once, with no charge and no cart
            // row.
            Assert.Equal(445.2f, Torque(w), 1);
            Assert.Equal(1, Saved(w).engineLevel);
            Assert.Equal("$16,000", Text("Balance"));
            Assert.Equal(0, CartCount(w));
            Assert.Equal(new[] { "OWNED", "EQUIPPED", "OWNED", "$10,000", "$25,000", "$47,000" }, Prices());
            Assert.Equal(0.2f, Find("Stat_Engine/Bar/Fill").GetComponent<Image>().fillAmount, 2);
        }

        [Fact]
        public void Job07_CartDrawer_LocksBrowsing_RowsTotalsRemoveClearMissing()
        {
            using var w = new TestWorld();
            w.Do("click Card_paint_D90D0D");
            Category(w, "Wheels");
            w.Do("click Card_wheel_0");
            w.Do("click CartButton");
            Assert.True(w.Scene.UI.cartDrawer.IsOpen);
            Assert.Equal(0.45f, w.Scene.UI.stripGroup.alpha, 2);
            // With the drawer open, the strip dims to 0.45 alpha and the rail stops taking
            // raycasts, so the Player click on another wheel card reports no hit.
            Assert.False(w.Scene.UI.railGroup.blocksRaycasts);
            Assert.Equal("Close the cart to keep browsing.", Text("LockHint/Text"));
            Assert.False(Player.Click(Find("Card_wheel_1")));      // browsing locked
            Assert.Equal(new[] { "Racing Red", "$800", "Sport 17", "$3,000" },
                new[] { Text("CartRow_0/Name"), Text("CartRow_0/Price"), Text("CartRow_1/Name"), Text("CartRow_1/Price") });
            // The total is 800 + 3,000 = 3,800 and the remainder is 25,000 − 3,800 = 21,200, so
            // Checkout is interactable.
            Assert.Equal("$3,800", Text("Drawer/Total"));
            Assert.Equal("REMAINING", Text("RemainingLabel"));
            Assert.Equal("$21,200", Text("Remaining"));
            Assert.True(Find("Checkout").GetComponent<Button>().IsInteractable());

            w.Do("click CartRow_1/Remove");
            Assert.Equal("$800", Text("Drawer/Total"));
            // Removing the wheel row also takes the wheel off the car, so the radius is back to
            // the stock 0.33.
            Assert.Equal(0.33f, Radius(w), 3);
            w.Do("click Clear");
            // Clear asks first. Confirming empties the cart, reverts the staged paint and disables
            // Checkout.
            Assert.Equal("Clear the cart?", Text("Confirm/Title"));
            w.Do("click ConfirmButton");
            Assert.NotNull(Find("Drawer/Empty"));
            Assert.Equal(StockPaint, Paint(w));
            Assert.False(Find("Checkout").GetComponent<Button>().IsInteractable());

            w.Do("click CartButton");                              // closed: browsing again
            Assert.True(w.Scene.UI.stripGroup.blocksRaycasts);
            Assert.Null(Find("LockHint"));
            Category(w, "Engine");
            w.Do("click Card_engine_lv5");
            w.Do("click CartButton");
            // Engine level 5 costs 56,000 against a 25,000 balance, so the label turns to MISSING
            // with 56,000 − 25,000 = 31,000, and checkout stays disabled.
            Assert.Equal("MISSING", Text("RemainingLabel"));
            Assert.Equal("$31,000", Text("Remaining"));
            Assert.False(Find("Checkout").GetComponent<Button>().IsInteractable());
        }

        [Fact]
        public void Job08_Checkout_ChargesOwnsCommitsAndSaves_FailuresChangeNothing()
        {
            using var w = new TestWorld();
            w.Do("click Card_paint_D90D0D");
            Category(w, "Wheels");
            w.Do("click Card_wheel_0");
            Checkout(w);
            // The two items total 3,800, leaving 21,200. Both the wheel and the red paint are in
            // the saved loadout.
            Assert.Equal("$21,200", Text("Balance"));
            Assert.Equal("Purchase complete!", Toast());
            Assert.Equal("ui_checkout", Audio().sfxSource.lastOneShot.name);
            Assert.False(w.Scene.UI.cartDrawer.IsOpen);
            Assert.Equal((0, "#D90D0D"), (Saved(w).wheel, ShowroomConsole.Rgb(Saved(w).paint)));
            w.Do("click Card_wheel_-1");
            Assert.Equal("OWNED", Price("wheel_0"));                // bought, no longer on the car

            RCCPT_TunerSession session = w.Scene.Controller.Session;
            Category(w, "Engine");
            w.Do("click Card_engine_lv5");                          // $56,000: more than the wallet
            // Checkout is called on the session directly: 56,000 against 21,200 gives
            // InsufficientFunds, and the toast and denied sound follow within 0.1 s.
            Assert.Equal(RCCPT_PurchaseResult.InsufficientFunds, session.Checkout());
            w.Do("wait 0.1");
            Assert.Equal("Not enough credits.", Toast());
            Assert.Equal("ui_denied", Audio().sfxSource.lastOneShot.name);
            w.Scene.Controller.Ownership.SetVehicleUpgradeLevel(session.VehicleGuid, RCCPT_UpgradeKind.Engine, 1);   // stale cart
            Assert.Equal(RCCPT_PurchaseResult.Invalid, session.Checkout());
            w.Do("wait 1");
            Assert.Equal("Cart contains invalid items - remove them and retry.", Toast());
            // Neither failed checkout charges, empties the cart, changes the saved engine level or
            // logs an error.
            Assert.Equal("$21,200", Text("Balance"));
            Assert.Equal(1, CartCount(w));
            Assert.Equal(0, Saved(w).engineLevel);
            Assert.Empty(w.Errors);

            // After a restart the balance, the equipped red paint and the owned wheel are all
            // still there.
            w.Restart();
            Assert.Equal("$21,200", Text("Balance"));
            Assert.Equal("#D90D0D", Paint(w));
            Assert.Equal("EQUIPPED", Price("paint_D90D0D"));
            Category(w, "Wheels");
            Assert.Equal("OWNED", Price("wheel_0"));
        }

        [Fact]
        public void Job09_Wallet_BalanceRolls_DebugPlusAddsEconomyReward()
        {
            using var w = new TestWorld();
            w.Do("click AddCash");
            Assert.NotEqual("$25,000", Text("Balance"));            // rolling between the two values
            Assert.NotEqual("$35,000", Text("Balance"));
            w.Do("wait 1");
            Assert.Equal("$35,000", Text("Balance"));
            // The default AddCash reward is 10,000 (25,000 to 35,000). With debugRewardAmount at
            // 500 the next press adds 500, and the add command adds its argument, here 1,000.
            w.Scene.Controller.Economy.debugRewardAmount = 500;
            w.Do("click AddCash");
            w.Do("wait 1");
            Assert.Equal("$35,500", Text("Balance"));
            w.Do("add 1000");
            w.Do("wait 1");
            Assert.Equal("$36,500", Text("Balance"));
        }

        [Fact]
        public void Job10_Paint_CustomColourPreviewsStagesThenApplies_FinishesBoughtAndKeptPerCar()
        {
            using var w = new TestWorld();
            w.Do("click PaintMode_Custom");
            // A custom colour costs $2,500 until it is owned.
            Assert.Equal("APPLY - $2,500", Text("Apply/Label"));
            w.Do("slide Hue 0.5");
            Assert.Equal("#22E6E6", ShowroomConsole.Rgb(Find("PreviewSwatch").GetComponent<Image>().color));
            Assert.Equal("#22E6E6", Paint(w));
            w.Do("click Apply");
            Assert.Equal("Custom Color", Text("CartRow_0/Name"));
            Checkout(w);
            // 25,000 − 2,500 = 22,500. Once owned, the label drops the price and Apply saves a new
            // colour straight away.
            Assert.Equal("$22,500", Text("Balance"));
            Assert.Equal("APPLY", Text("Apply/Label"));
            w.Do("slide Hue 0.75");
            w.Do("click Apply");                                    // owned: applies at once
            string violet = ShowroomConsole.Rgb(Color.HSVToRGB(0.75f, 0.85f, 0.9f));
            Assert.Equal(violet, ShowroomConsole.Rgb(Saved(w).paint));
            Assert.Equal(0, CartCount(w));

            w.Do("click PaintMode_Finish");
            Assert.Equal("Factory", Card("finish_stock").nameText.text);
            Assert.Equal("EQUIPPED", Price("finish_stock"));
            // Matte previews as metallic 0 and smoothness 0.15. Its checkout costs 22,500 − 21,000
            // = 1,500.
            w.Do("click Card_finish_matte");
            Assert.Equal((0f, 0.15f), (Body(w).GetFloat("_Metallic"), Body(w).GetFloat("_Smoothness")));
            Checkout(w);
            Assert.Equal("$21,000", Text("Balance"));
            Assert.Equal("EQUIPPED", Price("finish_matte"));

            w.Restart();
            // After a restart the matte finish and the custom violet remain. The Factory finish
            // (metallic 0.22, smoothness 0.95) is free, and the bought matte goes back on without
            // charge.
            Assert.Equal((0f, 0.15f), (Body(w).GetFloat("_Metallic"), Body(w).GetFloat("_Smoothness")));
            Assert.Equal(violet, Paint(w));
            w.Do("click PaintMode_Finish");
            w.Do("click Card_finish_stock");                        // the Factory finish is free
            Assert.Equal((0.22f, 0.95f), (Body(w).GetFloat("_Metallic"), Body(w).GetFloat("_Smoothness")));
            w.Do("click Card_finish_matte");                        // bought: back on at once, no charge
            Assert.Equal(0f, Body(w).GetFloat("_Metallic"));
            Assert.Equal(0, CartCount(w));
            Assert.Equal("$21,000", Text("Balance"));
        }

        [Fact]
        public void Job11_WheelsSpoilersSirensDecalsNeons_PreviewStageBuyEquip()
        {
            using var w = new TestWorld();
            RCCP_Customizer parts = w.Scene.Car.Customizer;
            Category(w, "Wheels");
            // Hovering wheel_2 previews radius 0.38, and leaving restores 0.33. Then one item is
            // staged from each of five categories, with two decals, six rows in all.
            w.Do("hover Card_wheel_2");
            Assert.Equal(0.38f, Radius(w), 3);
            w.Do("exit Card_wheel_2");
            Assert.Equal(0.33f, Radius(w), 3);
            w.Do("click Card_wheel_0");
            Category(w, "Spoiler"); w.Do("click Card_spoiler_1");
            Category(w, "Siren"); w.Do("click Card_siren_0");
            Category(w, "Decal");
            // Decals are staged per location: flames on the back and number 7 on the left, while
            // the front keeps the decal_Null material.
            w.Do("click DecalLocation_Back"); w.Do("click Card_decal_flames");
            w.Do("click DecalLocation_Left"); w.Do("click Card_decal_number_7");
            Category(w, "Neon"); w.Do("click Card_neon_red_glow");
            // Staged parts are already on the car: wheel_0 radius 0.34, spoiler 1 and siren 0
            // shown, and decal and neon materials swapped.
            Assert.Equal(6, CartCount(w));
            Assert.Equal(0.34f, Radius(w), 3);
            Assert.True(parts.SpoilerManager.spoilers[1].gameObject.activeSelf);
            Assert.True(parts.SirenManager.sirens[0].gameObject.activeSelf);
            RCCP_VehicleUpgrade_DecalManager decals = parts.DecalManager;
            Assert.Equal(new[] { "decal_Null", "Flames", "Number 7" },
                new[] { decals.decalRendererFront.sharedMaterial.name, decals.decalRendererBack.sharedMaterial.name, decals.decalRendererLeft.sharedMaterial.name });
            Assert.Equal("Red Glow", parts.NeonManager.neonRenderer.sharedMaterial.name);

            Checkout(w);
            // Together the six items cost 25,000 − 12,200 = 12,800, with wheel_0's 3,000 among
            // them.
            Assert.Equal("$12,200", Text("Balance"));
            RCCP_CustomizationLoadout saved = Saved(w);
            // Decal indexes are saved per location: flames as 1 on the back and number 7 as 2 on
            // the left.
            Assert.Equal(new[] { 0, 1, 0, 1, 2, 1 }, new[] { saved.wheel, saved.spoiler, saved.siren, saved.decalIndexBack, saved.decalIndexLeft, saved.neonIndex });

            Category(w, "Spoiler");
            w.Do("click Card_spoiler_-1");                          // free: off at once
            Assert.False(parts.SpoilerManager.spoilers[1].gameObject.activeSelf);
            w.Do("click Card_spoiler_1");                           // owned: back on at once, no charge
            Assert.True(parts.SpoilerManager.spoilers[1].gameObject.activeSelf);
            Assert.Equal(1, Saved(w).spoiler);
            Assert.Equal(0, CartCount(w));
            Assert.Equal("$12,200", Text("Balance"));
            Assert.Empty(w.Errors);
        }

        // ------------------------------------------------------------------ rules the jobs rest on

        [Fact]
        public void Rule_UnaffordableCardShowsDimmed_UntilTheWalletCoversIt()
        {
            using var w = new TestWorld();
            Category(w, "Engine");
            CanvasGroup lv4 = Find("Card_engine_lv4").GetComponent<CanvasGroup>();   // $34,000 of $25,000
            Assert.True(lv4.alpha < 1f);
            // An unaffordable card is dimmed through its CanvasGroup and shows its price in the
            // theme's error colour. Level 3 at 19,000 stays at full alpha.
            Assert.Equal(w.Scene.Controller.Theme.error, Card("engine_lv4").priceText.color);
            Assert.Equal(1f, Find("Card_engine_lv3").GetComponent<CanvasGroup>().alpha);
            // This is checked right after AddCash with no wait, so affordability follows the new
            // 35,000 balance even while the shown balance still rolls. Level 4 at 34,000 lights
            // up, while level 5 at 56,000 stays dim.
            w.Do("click AddCash");
            Assert.Equal(1f, lv4.alpha);
            Assert.True(Find("Card_engine_lv5").GetComponent<CanvasGroup>().alpha < 1f);
        }

        [Fact]
        public void Rule_PricesShownStagedAndChargedAreTheEconomysEffectivePrices()
        {
            using var w = new TestWorld();
            // A 0.5 multiplier halves wheel_0 from 3,000 to 1,500 on the card, the cart row, the
            // total and the charge: 25,000 − 1,500 = 23,500.
            w.Scene.Controller.Economy.globalPriceMultiplier = 0.5f;
            Category(w, "Wheels");
            Assert.Equal("$1,500", Price("wheel_0"));
            w.Do("click Card_wheel_0");
            w.Do("click CartButton");
            Assert.Equal("$1,500", Text("CartRow_0/Price"));
            Assert.Equal("$1,500", Text("Drawer/Total"));
            w.Do("click Checkout");
            w.Do("wait 1");
            Assert.Equal("$23,500", Text("Balance"));
        }

        [Fact]
        public void Rule_OpeningReconcilesUpgradeLevelsChangedOutsideTheGarage()
        {
            using var w = new TestWorld();
            w.Do("close");
            w.Scene.Car.Customizer.UpgradeManager.UpgradeEngine(3);   // the vehicle package's own upgrade
            w.Do("wait 1"); w.Do("open");
            Category(w, "Engine");
            // Level 3 set outside the garage counts as owned and equipped: level 2 reads OWNED and
            // level 4 costs 34,000 − 19,000 = 15,000.
            Assert.Equal(new[] { "OWNED", "EQUIPPED", "$15,000" }, new[] { Price("engine_lv2"), Price("engine_lv3"), Price("engine_lv4") });

            w.Do("close");
            w.Scene.Car.Customizer.UpgradeManager.UpgradeEngine(1);   // pushed below the owned level
            w.Do("wait 1"); w.Do("open");
            // Reopening lifts the car back to the owned level 3: the saved level is 3 and torque
            // is 420 × 1.18 = 495.6.
            Assert.Equal(3, Saved(w).engineLevel);
            Assert.Equal(420f * 1.18f, Torque(w), 1);
        }

        [Fact]
        public void Rule_LeavingWithOnlyAPreviewShowing_PutsTheCarBackToWhatIsOwned()
        {
            using var w = new TestWorld();
            w.Do("click PaintMode_Custom");
            w.Do("slide Hue 0.5");                                  // previewed, never staged or bought
            Assert.Equal("#22E6E6", Paint(w));
            // Nothing is staged, so EXIT leaves without a dialog, and the previewed cyan falls
            // back to stock paint.
            w.Do("click ExitButton");
            w.Do("wait 1");
            Assert.False(RCCPT_TunerController.IsActive);
            Assert.Equal(StockPaint, Paint(w));
        }
    }
}
