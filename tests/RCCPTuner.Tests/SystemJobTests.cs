/*
 * Checks jobs 12 to 21 end to end by driving the showroom the way a player would. Each test builds
 * its own TestWorld, sends console lines through Do, advances engine time with Player.Run or
 * Player.Step, and then asserts against the controller, the car customizer's loadout or the body
 * material. Tests about persistence call Restart, which quits and re-enters play mode over the
 * same data folder, so any value asserted after it must have been read back from a save. Balances
 * are measured from the starting 25000, and Buy is the shared path for staging items and checking
 * them out.
 */
using System.IO;
using System.Linq;
using QualeVo.RCCP.Garage;
using QualeVo.RCCP.Tuner;
using Showroom;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RCCPTuner.Tests
{
    /// <summary>Jobs 12–21 of JOBS.md, each played once the way a player or the game's code would.</summary>
    public class SystemJobTests
    {
        /// <summary>
        /// Reads the sharedMaterial of the car's "Body" child, which is where finish and colour
        /// assertions look for what the renderer actually draws.
        /// </summary>
        private static Material Body(RCCP_CarController car) => car.transform.Find("Body").GetComponent<MeshRenderer>().sharedMaterial;

        /// <summary>
        /// Runs each staging line, then opens the cart and checks out. A reply equal to the sent
        /// line is what these tests treat as a successful command, so a checkout that did not
        /// happen fails right here.
        /// </summary>
        private static void Buy(TestWorld w, params string[] lines)
        {
            foreach (string line in lines) w.Do(line);
            w.Do("click CartButton");
            Assert.Equal("click Checkout", w.Do("click Checkout"));
        }

        [Fact]
        public void Job12_Tuning_UnlockStagesSlidersPreviewCheckoutCommitsResetReturnsToStock()
        {
            using var w = new TestWorld();
            RCCPT_TunerController c = w.Scene.Controller;
            RCCP_Customizer customizer = w.Scene.Car.Customizer;
            // Re-reads the customization manager's data on every call, which gives the live
            // preview state; GetLoadout gives the committed loadout, and comparing the two
            // separates previewing from buying.
            RCCP_CustomizationData live() => customizer.CustomizationManager.customizationData;
            w.Do("click Category_Tuning");
            w.Do("wait 0.3");
            // Until the unlock is staged, the tuning sliders do not exist.
            Assert.Null(w.Find("Slider_FrontCamber"));
            w.Do("click Unlock");
            // Unlock only puts the TuningUnlock slot in the cart; nothing is charged until
            // checkout.
            Assert.True(c.Session.Cart.Contains(RCCPT_CartSlot.TuningUnlock));

            Assert.StartsWith("slide", w.Do("slide Slider_FrontCamber -3"));
            w.Do("click Colors_SmokeColor/Swatches/Swatch(Clone)#2");
            Assert.Equal(-3f, live().cambersFront);
            Assert.Equal(Color.red, live().wheelSmokeColor);
            // The committed loadout still lacks the -3 camber, so staging changed only the
            // preview.
            Assert.NotEqual(-3f, customizer.GetLoadout().customizationData.cambersFront);

            Buy(w);
            w.Do("wait 0.5");
            // Only the unlock is charged (25000 − 5000 = 20000); the camber and smoke colour
            // staged with it add nothing.
            Assert.Equal(25000 - 5000, c.Wallet.Balance);
            Assert.True(c.Ownership.IsOwnedGlobal(RCCPT_OwnershipStore.TuningUnlockKey));
            Assert.Equal(-3f, customizer.GetLoadout().customizationData.cambersFront);
            Assert.Equal(Color.red, customizer.GetLoadout().customizationData.wheelSmokeColor);

            w.Do("slide Slider_RearCamber -6");
            // Reset after the purchase must return both cambers and the slider itself to 0.
            Assert.Equal("click Reset", w.Do("click Reset"));
            Assert.Equal(0f, live().cambersFront);
            Assert.Equal(0f, live().cambersRear);
            Assert.Equal(0f, w.Find("Slider_FrontCamber").GetComponentInChildren<Slider>().value);
            Assert.Empty(w.Errors);
        }

        /// <summary>
        /// Horizontal bearing of the camera around the focus, atan2(dx, dz) in degrees: a camera at
        /// +z gives 0°, at +x gives 90°, and at dx = dz = 1 gives 45°.
        /// </summary>
        private static float Yaw(Camera cam, Vector3 focus) => Mathf.Atan2(cam.transform.position.x - focus.x, cam.transform.position.z - focus.z) * Mathf.Rad2Deg;
        private static float Dist(Camera cam, Vector3 focus) => Vector3.Distance(cam.transform.position, focus);

        [Fact]
        public void Job13_GarageCamera_DragOrbitsPinchAndScrollZoomIdleAutoOrbitsBlendsUnscaled()
        {
            using var w = new TestWorld();
            Camera cam = w.Scene.Controller.Director.GarageCamera;
            Vector3 focus = w.Scene.Car.transform.Find("Body").position;
            // Lets the camera settle before taking the baseline yaw and distance.
            Player.Run(1.5f);
            float yaw0 = Yaw(cam, focus), dist0 = Dist(cam, focus);

            Assert.Equal("drag Viewport", w.Do("drag Viewport 200 0"));
            Player.Run(1.5f);
            // DeltaAngle wraps the difference, so crossing ±180° does not break the check; 200 px
            // at 0.25 °/px gives 50°, inside 40–60.
            Assert.InRange(Mathf.DeltaAngle(yaw0, Yaw(cam, focus)), 40f, 60f);   // 200 px × 0.25 °/px

            w.Do("scroll Viewport 3");
            Player.Run(1.5f);
            float dist1 = Dist(cam, focus);
            // Three scroll steps at 0.08 each give 1 − 0.24 = 0.76 of the old distance.
            Assert.InRange(dist1 / dist0, 0.7f, 0.85f);                          // 1 − 3 × 0.08
            w.Do("pinch Viewport -300");                                          // fingers close in: zoom out
            Player.Run(1.5f);
            Assert.True(Dist(cam, focus) > dist1 * 1.1f, "pinching in moves the camera back");

            float yawBeforeIdle = Yaw(cam, focus);
            Player.Run(2f);                                                       // still within the 6 s idle time
            // With no input for only 2 s, yaw must stay within half a degree.
            Assert.InRange(Mathf.DeltaAngle(yawBeforeIdle, Yaw(cam, focus)), -0.5f, 0.5f);
            // This brings the time since the last input to 10 s, past the idle time, so auto-orbit
            // is running for the next measurement.
            Player.Run(8f);
            float yawIdle = Yaw(cam, focus);
            Player.Run(2f);
            // 4 °/s over 2 s gives 8°. Abs is used because the orbit direction is not asserted.
            Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(yawIdle, Yaw(cam, focus))), 6f, 10f);   // 4 °/s on the Overview shot

            // With scaled time frozen, reaching fov 45 within 1.5 s can only happen if the shot
            // blend runs on unscaled time.
            Time.timeScale = 0f;
            w.Do("click Category_Wheels");                                        // FrontWheel shot, fov 45
            Player.Run(1.5f);
            Assert.InRange(cam.fieldOfView, 44.5f, 45.5f);
            Assert.Empty(w.Errors);
        }

        [Fact]
        public void Job14_EconomyOff_HidesWalletAndMakesEverythingOwnedAndFree()
        {
            using var w = new TestWorld();
            RCCPT_TunerController c = w.Scene.Controller;
            // With the economy off, the wallet is hidden, cards read OWNED, clicks equip at once
            // without a cart, and the balance stays at 25000.
            w.Do("economy off");
            Assert.Null(w.Find("Balance"));
            Assert.Contains("Racing Red | OWNED", w.Do("screen"));
            w.Do("click Card_paint_D90D0D");
            Assert.Equal(0, c.Session.Cart.Count);
            Assert.Equal(new Color(0.85f, 0.05f, 0.05f), c.Adapter.GetCurrentPaint());
            w.Do("click Category_Engine");
            w.Do("wait 0.3");
            w.Do("click Card_engine_lv5");
            Assert.Equal(5, w.Scene.Car.Customizer.GetLoadout().engineLevel);
            Assert.Equal(25000, c.Wallet.Balance);

            w.Do("economy on");                                                   // the config switch alone turns it off too
            // The console turns the economy back on, then only the config flag is cleared; close
            // and open re-read it, and the wallet must still be hidden.
            c.Economy.economyEnabled = false;
            w.Do("close");
            w.Do("open");
            Assert.Null(w.Find("Balance"));
            Assert.Contains("Pearl Pink | OWNED", w.Do("screen"));
        }

        /// <summary>
        /// Runs once with the PlayerPrefs backend and once with the JSON file backend.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Job15_Saves_NewStartShowsSameBalanceOwnershipLoadoutAndFinish(bool json)
        {
            using var w = new TestWorld(json);
            // Paint and matte finish are bought in one checkout and the wheel in a second, so the
            // saved state spans two commits.
            Buy(w, "click Card_paint_D90D0D", "click PaintMode_Finish", "wait 0.3", "click Card_finish_matte");
            w.Do("click Category_Wheels");
            w.Do("wait 0.3");
            Buy(w, "click Card_wheel_0");

            w.Restart(json);
            RCCPT_TunerController c = w.Scene.Controller;
            // The three items bought add up to 5300.
            Assert.Equal(25000 - 800 - 1500 - 3000, c.Wallet.Balance);
            Assert.True(c.Ownership.IsOwnedGlobal("paint:paint_D90D0D"));
            Assert.True(c.Ownership.IsOwnedGlobal("wheels:wheel_0"));
            RCCP_CustomizationLoadout loadout = w.Scene.Car.Customizer.GetLoadout();
            Assert.Equal(new Color(0.85f, 0.05f, 0.05f), loadout.paint);
            Assert.Equal(0, loadout.wheel);
            // The bought wheel's radius must be re-applied to the wheel collider after a restart,
            // not only stored in the loadout.
            Assert.Equal(0.34f, w.Scene.Car.AllWheelColliders[0].WheelCollider.radius);
            // Matte finish: metallic 0 and smoothness 0.15.
            Assert.Equal(0f, Body(w.Scene.Car).GetFloat("_Metallic"));
            Assert.Equal(0.15f, Body(w.Scene.Car).GetFloat("_Smoothness"));
            // Exactly one backend has written: the file for JSON, the PlayerPrefs key otherwise.
            Assert.Equal(json, File.Exists(Path.Combine(w.DataPath, RCCPT_JsonFileBackend.DefaultFileName)));
            Assert.Equal(!json, PlayerPrefs.HasKey(RCCPT_PlayerPrefsBackend.DefaultKey));
            w.Do("click Card_paint_0D1A59");   // staging re-projects the loadout; the bought radius stays
            Assert.Equal(0.34f, w.Scene.Car.AllWheelColliders[0].WheelCollider.radius);
            Assert.Empty(w.Errors);
        }

        /// <summary>
        /// A truncated JSON save must load as a fresh start, with the default balance and no
        /// ownership, and log no errors.
        /// </summary>
        [Fact]
        public void Job15_Saves_CorruptSaveStartsFresh()
        {
            using var w = new TestWorld(jsonFileBackend: true);
            Buy(w, "click Card_paint_D90D0D");
            File.WriteAllText(Path.Combine(w.DataPath, RCCPT_JsonFileBackend.DefaultFileName), "{\"balance\": 12, \"globalOwned\": [");
            w.Restart(jsonFileBackend: true);
            Assert.Equal(25000, w.Scene.Controller.Wallet.Balance);
            Assert.False(w.Scene.Controller.Ownership.IsOwnedGlobal("paint:paint_D90D0D"));
            Assert.Contains("Balance: $25,000", w.Do("screen"));
            Assert.Empty(w.Errors);
        }

        [Fact]
        public void Job15_Saves_ResetProgressWipesWalletAndOwnershipForGood()
        {
            using var w = new TestWorld();
            Buy(w, "click Card_paint_D90D0D");
            // The credited 1000 must be wiped too, not only the purchase.
            w.Do("add 1000");
            w.Do("resetprogress");
            w.Do("wait 1");
            Assert.Equal(25000, w.Scene.Controller.Wallet.Balance);
            Assert.Contains("Balance: $25,000", w.Do("screen"));
            Assert.False(w.Scene.Controller.Ownership.IsOwnedGlobal("paint:paint_D90D0D"));
            // After a restart the reset state still holds, so the wipe was saved and not just
            // applied in memory.
            w.Restart();
            Assert.Equal(25000, w.Scene.Controller.Wallet.Balance);
            Assert.False(w.Scene.Controller.Ownership.IsOwnedGlobal("paint:paint_D90D0D"));
        }

        /// <summary>
        /// Resetting the car clears the loadout but leaves everything owned.
        /// </summary>
        [Fact]
        public void Job15_Saves_ResetVehicleToStockKeepsOwnership()
        {
            using var w = new TestWorld();
            Buy(w, "click Card_paint_D90D0D");
            w.Do("click Category_Spoiler");
            w.Do("wait 0.3");
            Buy(w, "click Card_spoiler_1");
            w.Do("resetcar");
            Assert.Equal("OWNED", w.Find("Card_spoiler_1").GetComponent<RCCPT_ItemCard>().priceText.text);
            RCCP_CustomizationLoadout loadout = w.Scene.Car.Customizer.GetLoadout();
            // Paint alpha 0 and spoiler -1 are the loadout's "not set" values; the body falls back
            // to its stock colour.
            Assert.Equal(0f, loadout.paint.a);
            Assert.Equal(-1, loadout.spoiler);
            Assert.Equal(new Color(0.75f, 0.75f, 0.78f), Body(w.Scene.Car).GetColor("_BaseColor"));
            Assert.Contains("spoiler: none", w.Scene.DescribeCar());
            Assert.True(w.Scene.Controller.Ownership.IsOwnedGlobal("spoiler:spoiler_1"));
            // The stock spoiler survives a restart, so the reset was saved.
            w.Restart();
            Assert.Equal(-1, w.Scene.Car.Customizer.GetLoadout().spoiler);
        }

        [Fact]
        public void Job15_Saves_AddCurrencyCreditsAndPersists()
        {
            using var w = new TestWorld();
            // 25000 + 1234 = 26234, shown formatted on screen and read back after restart.
            w.Do("add 1234");
            w.Do("wait 1");
            Assert.Contains("Balance: $26,234", w.Do("screen"));
            w.Restart();
            Assert.Equal(26234, w.Scene.Controller.Wallet.Balance);
        }

        [Fact]
        public void Job16_CarIdentity_StableIdInSaveNameDuplicateRegeneratedLegacySaveAdoptedOnce()
        {
            using var w = new TestWorld();
            RCCP_CarController car = w.Scene.Car;
            // The customizer's save name is the vehicle's stable id, not the object name.
            Assert.Equal(DemoScene.CarGuid, car.Customizer.saveFileName);

            // Instantiate duplicates the id component as well; the copy must get a new
            // 32-character id and use it as its save name, while the original keeps its own.
            RCCP_CarController copy = Object.Instantiate(car);
            string copyId = copy.GetComponent<RCCPT_VehicleId>().Guid;
            Assert.NotEqual(DemoScene.CarGuid, copyId);
            Assert.Equal(32, copyId.Length);
            Assert.Equal(copyId, copy.Customizer.saveFileName);
            Assert.Equal(DemoScene.CarGuid, car.GetComponent<RCCPT_VehicleId>().Guid);

            // A save stored under the object name, with no save under the id, is read on restart
            // and then written under the id key.
            var legacy = new RCCP_CustomizationLoadout { paint = Color.blue, spoiler = 1 };
            PlayerPrefs.SetString(car.name, JsonUtility.ToJson(legacy));
            PlayerPrefs.DeleteKey(DemoScene.CarGuid);
            PlayerPrefs.Save();
            w.Restart();
            Assert.Equal(Color.blue, w.Scene.Car.Customizer.GetLoadout().paint);
            Assert.Equal(1, w.Scene.Car.Customizer.GetLoadout().spoiler);
            Assert.True(PlayerPrefs.HasKey(DemoScene.CarGuid));

            // With the economy off, clicking a paint equips and saves it at once; after the
            // restart the id-keyed save wins over the legacy one, which is therefore adopted only
            // once.
            w.Do("economy off");
            w.Do("click Card_paint_D90D0D");
            w.Restart();
            Assert.Equal(new Color(0.85f, 0.05f, 0.05f), w.Scene.Car.Customizer.GetLoadout().paint);
            // A copy made on a later launch gets the same id as the first copy, so the regenerated
            // id is derived, not random.
            Assert.Equal(copyId, Object.Instantiate(w.Scene.Car).GetComponent<RCCPT_VehicleId>().Guid);   // same key on a later launch
        }

        /// <summary>
        /// Runs with the tuner controller present but closed, and with it destroyed, so the saved
        /// finish must come back without an open garage.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Job17_PaintFinishApplier_SpawnedCarGetsItsSavedFinishBack(bool controllerInScene)
        {
            using var w = new TestWorld();
            Buy(w, "click PaintMode_Finish", "wait 0.3", "click Card_finish_chrome");
            // Quits and enters play mode by hand instead of Restart, so openOnStart can be cleared
            // before any frame runs.
            Player.Quit();

            Player.EnterPlayMode();
            DemoScene scene = DemoScene.Build();
            scene.Controller.openOnStart = false;
            if (!controllerInScene) Object.DestroyImmediate(scene.Controller.gameObject);
            Player.Run(0.5f);
            Assert.False(RCCPT_TunerController.IsActive);
            Material body = Body(scene.Car);
            // Chrome finish values: metallic 1, smoothness 0.98, clearcoat 1.5.
            Assert.Equal(1f, body.GetFloat("_Metallic"));
            Assert.Equal(0.98f, body.GetFloat("_Smoothness"));
            Assert.Equal(1.5f, body.GetFloat("_ClearcoatStrength"));
            Assert.Empty(w.Errors);
            // The scene's BodyMaterial keeps clearcoat 1 while the car reads 1.5, so the finish
            // went to a material other than that one.
            Assert.Equal(1f, scene.BodyMaterial.GetFloat("_ClearcoatStrength"));
        }

        [Fact]
        public void Job18_InProductProbe_RunAllPassesEveryCheckAndWritesTheReport()
        {
            using var w = new TestWorld();
            string report = Path.Combine(Application.persistentDataPath, "RCCPT_TunerProbe", "report_latest.json");
            // RunAll works over many frames; RunUntil polls play time for up to 600 s until the
            // report file appears.
            new GameObject("Probe").AddComponent<RCCPT_TunerProbe>().RunAll();
            Assert.True(Player.RunUntil(() => File.Exists(report), 600f), "no report written");
            RCCPT_TunerProbe.Report result = JsonUtility.FromJson<RCCPT_TunerProbe.Report>(File.ReadAllText(report));
            Assert.NotEmpty(result.results);
            // Comparing the failures with an empty array makes a failing run print each failed id
            // and note.
            Assert.Equal(new string[0], result.results.Where(r => !r.pass).Select(r => r.id + ": " + r.note).ToArray());
            Assert.Equal(result.results.Count, result.passed);
        }

        [Fact]
        public void Job19_UISounds_RelaysTabEquipStagedCheckoutDeniedBackAndMusic()
        {
            using var w = new TestWorld();
            RCCPT_UIAudio audio = w.Scene.UI.GetComponentInChildren<RCCPT_UIAudio>(true);
            AudioSource sfx = audio.sfxSource;
            // Each action must add exactly one one-shot, and that clip's name must match; when
            // line is null the delegate runs instead of a command.
            void Sounds(string expected, string line, System.Action act = null)
            {
                w.Do("wait 0.1");
                int before = sfx.oneShotCount;
                if (line != null) w.Do(line); else act();
                Assert.Equal(before + 1, sfx.oneShotCount);
                Assert.Equal(expected, sfx.lastOneShot.name);
            }
            Assert.True(audio.musicSource.isPlaying);
            Assert.True(audio.musicSource.volume > 0f);

            Sounds("ui_hover", "enter ExitButton");
            Sounds("ui_tab", "click Category_Wheels");
            Sounds("ui_hover", "enter Card_wheel_1");
            // Card_wheel_-1 is the stock wheel and plays the equip sound, while clicking an
            // unowned wheel stages it and plays the purchase sound.
            Sounds("ui_equip", "click Card_wheel_-1");
            Sounds("ui_purchase", "click Card_wheel_1");
            Sounds("ui_click", "click CartButton");
            // At 100 the direct Checkout call returns InsufficientFunds and plays the denied
            // sound; the balance is then restored so the real checkout succeeds.
            w.Scene.Controller.Wallet.SetBalance(100);
            Sounds("ui_denied", null, () => Assert.Equal(RCCPT_PurchaseResult.InsufficientFunds, w.Scene.Controller.Session.Checkout()));
            w.Scene.Controller.Wallet.SetBalance(25000);
            Sounds("ui_checkout", "click Checkout");
            // Closing plays the back sound and stops the music within 1.5 s; reopening restarts it
            // within 0.5 s.
            Sounds("ui_back", "close");
            w.Do("wait 1.5");
            Assert.False(audio.musicSource.isPlaying);
            w.Do("open");
            w.Do("wait 0.5");
            Assert.True(audio.musicSource.isPlaying);
        }

        [Fact]
        public void Job20_CatalogIds_MissingAndDuplicatedIdsDeriveDeterministically()
        {
            using var w = new TestWorld();
            // Builds catalogs with missing and duplicated ids; two identical ones show that the
            // derived ids do not depend on the instance.
            RCCPT_PaintCatalog Make()
            {
                var cat = ScriptableObject.CreateInstance<RCCPT_PaintCatalog>();
                cat.entries.Add(new RCCPT_PaintCatalog.Entry { color = Color.red });
                cat.entries.Add(new RCCPT_PaintCatalog.Entry { id = "custom_red", color = Color.blue });
                cat.entries.Add(new RCCPT_PaintCatalog.Entry { id = "custom_red", color = Color.green });
                cat.entries.Add(new RCCPT_PaintCatalog.Entry { color = Color.red });
                cat.finishes.Add(new RCCPT_PaintCatalog.FinishEntry { displayName = "Matte Black!" });
                cat.finishes.Add(new RCCPT_PaintCatalog.FinishEntry { displayName = "??" });
                return cat;
            }
            RCCPT_PaintCatalog a = Make(), b = Make();
            // The first call reports that it changed ids, and the second call (checked below)
            // reports nothing left to change.
            Assert.True(a.EnsureEntryIds());
            b.EnsureEntryIds();
            string[] ids = Enumerable.Range(0, a.EntryCount).Select(i => a.GetEntryAt(i).id).ToArray();
            // Ids cover paints and finishes together: a missing paint id comes from its colour, a
            // repeated id gets "_2", and a finish name is reduced to lowercase alphanumerics or
            // falls back to its index when nothing is left.
            Assert.Equal(new[] { "paint_FF0000", "custom_red", "custom_red_2", "paint_FF0000_2", "finish_matteblack", "finish_1" }, ids);
            Assert.Equal(ids, Enumerable.Range(0, b.EntryCount).Select(i => b.GetEntryAt(i).id).ToArray());
            Assert.False(a.EnsureEntryIds());
            // Ownership keys prefix the derived id with "paint:".
            Assert.Equal("paint:custom_red_2", a.GetOwnershipKey(a.entries[2]));
        }

        [Fact]
        public void Job21_Theme_AppliedOnOpenPanelsStaggerInCloseFadesOut()
        {
            using var w = new TestWorld();
            RCCPT_TunerUI ui = w.Scene.UI;
            RCCPT_Theme theme = w.Scene.Controller.Theme;
            // Closing first means the theme is applied by the next open.
            w.Do("close");
            w.Do("wait 0.5");
            Assert.False(ui.contentRoot.activeSelf);

            theme.panel = new Color(0.1f, 0.2f, 0.3f, 0.9f);
            theme.accent = new Color(0.2f, 0.9f, 0.4f, 1f);
            theme.price = new Color(0.9f, 0.9f, 0.1f, 1f);
            theme.headingFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
            w.Scene.Controller.OpenGarage();
            Assert.Equal(theme.panel, w.Find("TopBar").GetComponent<Image>().color);
            Assert.Equal(theme.accent, w.Find("CartButton").GetComponent<Image>().color);
            Assert.Equal(theme.price, w.Find("Balance").GetComponent<TMP_Text>().color);
            Assert.Same(theme.headingFont, w.Find("VehicleName").GetComponent<TMP_Text>().font);

            CanvasGroup[] panels = ui.introPanels.Select(p => p.GetComponent<CanvasGroup>()).ToArray();
            Player.Run(0.1f);
            // After 0.1 s the first panel is partly faded in and the fourth not yet started, and
            // each panel is ahead of the next, which is the stagger.
            Assert.InRange(panels[0].alpha, 0.05f, 0.99f);
            Assert.Equal(0f, panels[3].alpha);
            Assert.True(panels[0].alpha > panels[1].alpha && panels[1].alpha > panels[2].alpha);
            Player.Run(0.5f);
            Assert.All(panels, p => Assert.Equal(1f, p.alpha));

            w.Scene.Controller.CloseGarage();
            // Three frames into the close, the root is still active but partly faded and already
            // blocks the pointer; 0.2 s later it is deactivated.
            Player.Step(3);
            CanvasGroup root = ui.contentRoot.GetComponent<CanvasGroup>();
            Assert.True(ui.contentRoot.activeSelf);
            Assert.InRange(root.alpha, 0.05f, 0.95f);
            Assert.False(Player.CanReceivePointer(w.Find("CartButton")));
            Player.Run(0.2f);
            Assert.False(ui.contentRoot.activeSelf);
        }
    }
}
