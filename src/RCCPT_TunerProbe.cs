/*
 * Runs a fixed sequence of play-mode checks against the garage controller and its session, cart,
 * wallet, ownership, adapter, camera, audio and UI, recording each outcome through Assert and
 * writing the accumulated report to disk in Finish. RunAll clears the shared report and starts
 * RunAllRoutine, which resolves the controller singleton and a vehicle before any check runs.
 * Checks run in order and rely on state left by earlier ones: the wallet balance, the wheel bought
 * in check 6, whether the garage is open, and the cached session variable. Frame yields and timed
 * waits let the garage's per-frame work settle before values are read. Helpers build cart entries
 * from catalog indices and read wheel radius, authored smoothness and active listener counts.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Play-mode assertion runner for the garage feature set. Attach to any scene object and
    /// call RunAll(). Writes a JSON report to persistentData/RCCPT_TunerProbe/report_latest.json
    /// and logs one [RCCPT Probe] line per assertion.
    ///
    ///  * first action of the suite is to close the garage if it was already open
    ///  * runs against explicitVehicle, falling back to any car controller in the scene
    /// </summary>
    public class RCCPT_TunerProbe : MonoBehaviour
    {
        /// <summary>
        /// One assertion outcome: its id, whether it passed, and a diagnostic note. It is
        /// serializable so JsonUtility writes it inside the report's results list.
        /// </summary>
        [System.Serializable]
        public class Result
        {
            public string id;
            public bool pass;
            public string note;
        }

        /// <summary>
        /// Whole-run summary. Assert keeps passed and failed in step with the results list. vehicle
        /// holds the tested car's name, or "NONE" when no car was found.
        /// </summary>
        [System.Serializable]
        public class Report
        {
            public string vehicle;
            public int passed;
            public int failed;
            public List<Result> results = new List<Result>();
        }

        /// <summary>
        /// A single report instance is reused across runs. RunAll empties it in place instead of
        /// replacing it, so the readonly field stays valid.
        /// </summary>
        private readonly Report report = new Report();
        /// <summary>
        /// Set at the start of RunAllRoutine. The Make*Entry helpers dereference it without a null
        /// check, so they can only be called after the routine has confirmed it is non-null.
        /// </summary>
        private RCCPT_TunerController controller;

        /// <summary>
        /// Returns at once. The results show up in the log and in the report file when the
        /// coroutine reaches Finish.
        /// </summary>
        public void RunAll()
        {
            // Each run reports only its own checks.
            report.results.Clear();
            report.passed = report.failed = 0;
            StartCoroutine(RunAllRoutine());
        }

        /// <summary>
        /// Each check yields or waits between mutating the garage and reading the outcome, so the
        /// controller's per-frame updates have run before anything is compared. Every exit path
        /// ends in Finish, so a report file is written even when setup fails.
        /// </summary>
        private IEnumerator RunAllRoutine()
        {
            controller = RCCPT_TunerController.Instance;
            // Without a controller nothing else can run. The report is still written, with this
            // single failure in it.
            if (controller == null)
            {
                Assert("setup-controller", false, "No RCCPT_TunerController in scene.");
                Finish();
                yield break;
            }

            // Closing an already open garage first means every later OpenGarage call starts from a
            // closed state. The yield gives the close one frame to take effect.
            if (RCCPT_TunerController.IsActive)
            {
                controller.CloseGarage();
            }
            yield return null;

            // The controller's explicitly assigned vehicle takes priority. Otherwise any car
            // controller in the scene is used.
            RCCP_CarController vehicle = controller.explicitVehicle != null ? controller.explicitVehicle : FindAnyObjectByType<RCCP_CarController>();
            report.vehicle = vehicle != null ? vehicle.name : "NONE";
            RCCP_Customizer customizer = vehicle != null ? vehicle.Customizer : null;
            // This one test covers two cases: no vehicle was found, or the vehicle has no
            // customizer.
            if (customizer == null)
            {
                Assert("setup-vehicle", false, "No vehicle/customizer.");
                Finish();
                yield break;
            }

            // Progress and the customizer loadout are wiped so that ownership, balance and loadout
            // comparisons start from a known blank state. The half-second wait lets the vehicle
            // settle after the deletion.
            controller.ResetProgress();
            customizer.Delete();
            yield return new WaitForSeconds(0.5f);

            // 1. Open locks the vehicle; close restores control, engine, damage and autosave state.
            bool preCanControl = vehicle.canControl;
            // A missing engine or damage component records false here. The comparison below then
            // skips that component, so vehicles without it can still pass.
            bool preEngine = vehicle.Engine != null && vehicle.Engine.engineRunning;
            bool preDamage = vehicle.Damage != null && vehicle.Damage.enabled;
            bool preAutoSave = customizer.autoSave;

            controller.OpenGarage(vehicle);
            yield return null;
            // Both conditions must hold while the garage is open: player control is off and
            // customizer autosave is suspended.
            bool openedLocked = !vehicle.canControl && !customizer.autoSave;
            controller.CloseGarage();
            yield return null;
            // All four pre-open values must come back exactly after the close.
            bool snapshotRestored = vehicle.canControl == preCanControl
                  && (vehicle.Engine == null || vehicle.Engine.engineRunning == preEngine)
                  && (vehicle.Damage == null || vehicle.Damage.enabled == preDamage)
                  && customizer.autoSave == preAutoSave;
            Assert("open-restores-snapshot", openedLocked && snapshotRestored,
                   "openedLocked=" + openedLocked + " restored=" + snapshotRestored);

            // The loadout serialized to JSON is used as a value snapshot. Equal strings mean equal
            // loadouts. This baseline is compared again after the discarded wheel preview.
            string baselineJson = JsonUtility.ToJson(customizer.GetLoadout());

            // 2. Preview-only, close reverts (wheel index -> geometry is the leak canary).
            float preRadius = FirstWheelRadius(vehicle);
            // The wheel radius is captured before opening, so any geometry change left over from
            // the preview shows up as a radius difference after close.
            controller.OpenGarage(vehicle);
            yield return null;

            // Returns null when the wheel catalog has fewer than two entries. The same entry is
            // reused by the purchase check further down.
            RCCPT_CartEntry wheelEntry = MakeWheelEntry(1);
            if (wheelEntry != null)
            {
                // The click stages the wheel in the cart. The 0.2 s wait lets the preview apply
                // before the cart count is read.
                controller.Session.Click(wheelEntry);
                yield return new WaitForSeconds(0.2f);
                Assert("cart-holds-wheel", controller.Session.Cart.Count == 1,
                       "count=" + controller.Session.Cart.Count);
            }
            else
            {
                Assert("cart-holds-wheel", false, "No wheel catalog entry available.");
            }

            // Closing without checkout should discard the staged wheel. The radius must come back
            // within 0.0005 and the loadout JSON must equal the baseline.
            controller.CloseGarage();
            yield return null;
            float postRadius = FirstWheelRadius(vehicle);
            Assert("wheel-radius-roundtrip", Mathf.Abs(postRadius - preRadius) < 0.0005f,
                   "pre=" + preRadius + " post=" + postRadius);
            string postJson = JsonUtility.ToJson(customizer.GetLoadout());
            Assert("revert-discard-matches-baseline", postJson == baselineJson, "");

            // This cached session serves checks 3 through 8. After later reopenings the code reads
            // controller.Session directly or reassigns this variable.
            controller.OpenGarage(vehicle);
            yield return null;
            RCCPT_TunerSession session = controller.Session;

            // 3. Replace-in-slot.
            RCCPT_CartEntry paintA = MakePaintEntry(2);
            // Paint indices 2 and 3 require at least four catalog entries. Clicking both targets
            // the same Paint slot, so the cart should hold one entry whose id is paintB's.
            RCCPT_CartEntry paintB = MakePaintEntry(3);
            if (paintA != null && paintB != null)
            {
                session.Click(paintA);
                session.Click(paintB);
                Assert("cart-replace-in-slot",
                       session.Cart.Count == 1 && session.Cart.Get(RCCPT_CartSlot.Paint).entryId == paintB.entryId,
                       "count=" + session.Cart.Count);
            }
            else
            {
                Assert("cart-replace-in-slot", false, "Paint entries missing.");
            }

            // 4. Upgrade ladder step price.
            session.ClearCart();
            // The entry is built by hand with no price. The check expects the session to fill in
            // the price for the 0→2 step from the upgrade catalog's ladder price. The note shows
            // -1 when nothing was staged.
            RCCPT_CartEntry engineL2 = new RCCPT_CartEntry
            {
                slot = RCCPT_CartSlot.UpgradeEngine,
                category = RCCPT_Category.Engine,
                entryId = "engine_lv2",
                displayName = "LEVEL 2",
                upgradeKind = RCCPT_UpgradeKind.Engine,
                fromLevel = 0,
                targetLevel = 2
            };
            session.Click(engineL2);
            RCCPT_CartEntry staged = session.Cart.Get(RCCPT_CartSlot.UpgradeEngine);
            int expectedStepPrice = controller.Catalogs.upgrades.GetLadderPrice(RCCPT_UpgradeKind.Engine, 0, 2);
            Assert("upgrade-ladder-price",
                   staged != null && staged.price == expectedStepPrice,
                   "price=" + (staged != null ? staged.price : -1) + " expected=" + expectedStepPrice);
            session.ClearCart();

            // 5. Insufficient funds rejects whole cart atomically.
            controller.Wallet.SetBalance(10);
            // The balance is set to 10, and paint index 8 is expected to cost more. Checkout must
            // return InsufficientFunds and leave both the balance and the loadout JSON untouched.
            RCCPT_CartEntry expensive = MakePaintEntry(8);
            if (expensive != null)
            {
                session.Click(expensive);
                string before = JsonUtility.ToJson(customizer.GetLoadout());
                RCCPT_PurchaseResult result = session.Checkout();
                bool walletUnchanged = controller.Wallet.Balance == 10;
                bool loadoutUnchanged = JsonUtility.ToJson(customizer.GetLoadout()) == before;
                Assert("checkout-insufficient-rejects-whole",
                       result == RCCPT_PurchaseResult.InsufficientFunds && walletUnchanged && loadoutUnchanged,
                       "result=" + result + " balance=" + controller.Wallet.Balance);
                session.ClearCart();
            }
            else
            {
                Assert("checkout-insufficient-rejects-whole", false, "No expensive paint entry.");
            }

            // 6. Success charges, owns, persists.
            controller.Wallet.SetBalance(50000);
            // The balance is reset to 50000 so this purchase is affordable. It buys the same wheel
            // entry that was only previewed in check 2.
            if (wheelEntry != null)
            {
                session.Click(wheelEntry);
                RCCPT_PurchaseResult result = session.Checkout();
                bool owned = controller.Ownership.IsOwnedGlobal(wheelEntry.ownershipKey);
                bool applied = controller.Adapter.GetCurrentWheel() == wheelEntry.indexPayload;
                // The expected balance is the starting 50000 minus the economy's effective price.
                // An effective price of 1200, for example, must leave exactly 48800.
                bool charged = controller.Wallet.Balance == 50000 - controller.Economy.GetEffectivePrice(wheelEntry.price);
                // A fresh save system reads the default PlayerPrefs key, so "persisted" reflects
                // what reached storage rather than in-memory state.
                RCCPT_SaveSystem reloaded = new RCCPT_SaveSystem(new RCCPT_PlayerPrefsBackend(RCCPT_PlayerPrefsBackend.DefaultKey));
                bool persisted = reloaded.Data.globalOwned.Contains(wheelEntry.ownershipKey);
                Assert("checkout-success-owns-and-persists",
                       result == RCCPT_PurchaseResult.Success && owned && applied && charged && persisted,
                       "result=" + result + " owned=" + owned + " applied=" + applied + " charged=" + charged + " persisted=" + persisted);
            }
            else
            {
                Assert("checkout-success-owns-and-persists", false, "No wheel entry.");
            }

            // 7. Equipping an owned entry is free.
            int balanceBeforeEquip = controller.Wallet.Balance;
            // Wheel index 0 is the stock entry. The check expects a click on it to apply
            // immediately with wheel index -1, with no charge and nothing left in the cart.
            RCCPT_CartEntry stock = MakeWheelEntry(0);
            if (stock != null)
            {
                session.Click(stock);
                yield return new WaitForSeconds(0.1f);
                bool equipped = controller.Adapter.GetCurrentWheel() == -1;
                bool free = controller.Wallet.Balance == balanceBeforeEquip;
                bool cartEmpty = session.Cart.Count == 0;
                Assert("equip-owned-free", equipped && free && cartEmpty,
                       "equipped=" + equipped + " charge=" + (balanceBeforeEquip - controller.Wallet.Balance) + " cart=" + session.Cart.Count);
            }
            else
            {
                Assert("equip-owned-free", false, "No stock entry.");
            }

            // 8. Hover projection round-trips cleanly.
            string beforeHover = JsonUtility.ToJson(customizer.GetLoadout());
            // A hover previews paint index 4 and unhover removes it. The loadout JSON must end up
            // identical to the snapshot taken before the hover.
            RCCPT_CartEntry hoverPaint = MakePaintEntry(4);
            if (hoverPaint != null)
            {
                session.Hover(hoverPaint);
                yield return new WaitForSeconds(0.15f);
                session.Unhover();
                yield return new WaitForSeconds(0.15f);
                Assert("hover-unhover-projection-stable",
                       JsonUtility.ToJson(customizer.GetLoadout()) == beforeHover, "");
            }
            else
            {
                Assert("hover-unhover-projection-stable", false, "No paint entry.");
            }

            // 9. Camera takeover: one active listener, released on close.
            RCCPT_CameraDirector director = RCCPT_CameraDirector.ActiveDirector;
            // Counted while the garage is still open. Exactly one enabled listener on an active
            // object must exist during the takeover.
            int enabledListeners = CountEnabledListeners();
            bool takeoverOk = director != null && director.GarageCamera != null && enabledListeners == 1;
            controller.CloseGarage();
            yield return null;
            // Release means no director is active any more and a main camera is available again
            // after the close.
            bool released = RCCPT_CameraDirector.ActiveDirector == null && Camera.main != null;
            Assert("camera-takeover-release", takeoverOk && released,
                   "takeover=" + takeoverOk + " listeners=" + enabledListeners + " released=" + released);

            // Reopened so check 10 can buy and then close for real.
            controller.OpenGarage(vehicle);
            yield return null;

            // 10. A bought wheel survives closing the garage: the wheel radius and the
            // loadout index are verified after a real close.
            RCCPT_CartEntry paidWheel = MakeWheelEntry(2);
            // All three radii start at the pre-buy value, and the loadout index starts at -99.
            // These are the values reported when no paid wheel entry exists.
            float radiusBeforeBuy = FirstWheelRadius(vehicle);
            float radiusAfterBuy = radiusBeforeBuy;
            float radiusAfterClose = radiusBeforeBuy;
            bool wheelCommitted = false;
            int loadoutIndexAfterClose = -99;
            if (paidWheel != null)
            {
                controller.Wallet.SetBalance(50000);
                controller.Session.Click(paidWheel);
                yield return new WaitForSeconds(0.2f);
                // An empty cart right after the click counts as committed, because the entry
                // applied without staging. Otherwise Checkout runs, and it is only called when the
                // cart is non-empty thanks to the short-circuit.
                wheelCommitted = controller.Session.Cart.Count == 0 || controller.Session.Checkout() == RCCPT_PurchaseResult.Success;
                yield return new WaitForSeconds(0.2f);
                radiusAfterBuy = FirstWheelRadius(vehicle);

                controller.CloseGarage();
                yield return null;
                radiusAfterClose = FirstWheelRadius(vehicle);
                loadoutIndexAfterClose = customizer.GetLoadout().wheel;
            }
            // The after-close radius is compared with the after-buy radius, not the pre-buy one.
            // The loadout must hold the bought wheel's index. Whether the buy changed the radius
            // at all is only reported in the note.
            bool survivesClose = paidWheel != null && wheelCommitted
                             && Mathf.Abs(radiusAfterClose - radiusAfterBuy) < 0.0005f
                             && loadoutIndexAfterClose == paidWheel.indexPayload;
            Assert("wheel-commit-survives-close", survivesClose,
                   "committed=" + wheelCommitted + " beforeBuy=" + radiusBeforeBuy + " afterBuy=" + radiusAfterBuy +
                   " afterClose=" + radiusAfterClose + " loadoutWheel=" + loadoutIndexAfterClose + " radiusChangedOnBuy=" + (Mathf.Abs(radiusAfterBuy - radiusBeforeBuy) > 0.0005f));

            // 10b. Garage music follows the open state and fades out on close.
            RCCPT_UIAudio uiAudio = FindAnyObjectByType<RCCPT_UIAudio>(FindObjectsInactive.Include);
            // When there is no audio component or theme clip, the check is only logged, so no
            // result is added and the totals exclude it.
            if (uiAudio != null && uiAudio.garageTheme != null)
            {
                controller.OpenGarage(vehicle);
                yield return null;
                // Two frames pass before reading, so the music has had a chance to start.
                yield return null;
                bool playingWhileOpen = uiAudio.musicSource != null && uiAudio.musicSource.isPlaying;
                controller.CloseGarage();
                // The poll limit uses unscaled time: the configured fade-out plus a 1.5 s margin.
                // A 2 s fade, for example, is polled for up to 3.5 s.
                float stopDeadline = Time.unscaledTime + uiAudio.musicFadeOut + 1.5f;
                while (uiAudio.musicSource != null && uiAudio.musicSource.isPlaying
                       && Time.unscaledTime < stopDeadline)
                {
                    yield return null;
                }
                bool stopped = uiAudio.musicSource == null || !uiAudio.musicSource.isPlaying;
                Assert("audio-music-follows-garage", playingWhileOpen && stopped,
                       "openPlaying=" + playingWhileOpen + " stopped=" + stopped);
            }
            else
            {
                Debug.Log("[RCCPT Probe] No RCCPT_UIAudio (or no theme clip) in scene — audio assertion skipped.");
            }

            // 11. Economy off: clicking an entry applies it for free.
            controller.SetEconomyEnabled(false);
            // The economy is disabled before opening. The session is read again after the reopen,
            // and the economy is turned back on once this check is done.
            controller.OpenGarage(vehicle);
            yield return null;
            session = controller.Session;
            int balanceBefore = controller.Wallet.Balance;
            RCCPT_CartEntry anyPaint = MakePaintEntry(5);
            if (anyPaint != null)
            {
                session.Click(anyPaint);
                yield return new WaitForSeconds(0.1f);
                // Free means the click staged nothing and the balance did not change.
                bool free = session.Cart.Count == 0 && controller.Wallet.Balance == balanceBefore;
                Assert("economy-off-all-free", free, "cart=" + session.Cart.Count);
            }
            else
            {
                Assert("economy-off-all-free", false, "No paint entry.");
            }
            controller.SetEconomyEnabled(true);

            // 12. The garage camera still moves at a near-zero time scale.
            float prevTimeScale = Time.timeScale;
            // At scale 0.02, a scaled WaitForSeconds(1.2) would take about 60 real seconds.
            // WaitForSecondsRealtime waits 1.2 real seconds, and the previous scale is restored
            // right after.
            Time.timeScale = 0.02f;
            session.SetCategory(RCCPT_Category.Spoiler);
            // With no active director both samples are zero. The movement is then zero and the
            // check fails.
            Vector3 camStart = RCCPT_CameraDirector.ActiveDirector != null ? RCCPT_CameraDirector.ActiveDirector.GarageCamera.transform.position : Vector3.zero;
            yield return new WaitForSecondsRealtime(1.2f);
            Vector3 camEnd = RCCPT_CameraDirector.ActiveDirector != null ? RCCPT_CameraDirector.ActiveDirector.GarageCamera.transform.position : Vector3.zero;
            Time.timeScale = prevTimeScale;
            // A squared distance above 0.0001 means the camera moved more than 0.01 units.
            Assert("timescale-002-ui-animates", (camEnd - camStart).sqrMagnitude > 0.0001f,
                   "moved=" + (camEnd - camStart).magnitude);

            // 13. Engine-level stat math matches live RCCP values, and committing another
            // slot does not bake a pending preview.
            controller.CloseGarage();
            // A close and reopen gives the stat checks a fresh session and adapter.
            yield return null;
            controller.OpenGarage(vehicle);
            yield return null;
            RCCPT_CustomizerAdapter statAdapter = controller.Adapter;

            // Sweep levels 0-5: preview prediction == live maximumTorqueAsNM.
            bool statMathOk = true;
            string statNote = "";
            // The loop condition stops the sweep at the first mismatch. A non-positive prediction
            // exits at once with its own note.
            for (int level = 0; level <= RCCPT_CustomizerAdapter.MaxUpgradeLevel && statMathOk; level++)
            {
                float predicted = statAdapter.GetStatAtLevel(RCCPT_UpgradeKind.Engine, level);
                if (predicted <= 0f)
                {
                    statMathOk = false;
                    statNote = "no engine upgrade leaf";
                    break;
                }
                // Each level is committed, and one frame passes before the live torque is read.
                // Prediction and live value may differ by at most 1 Nm.
                statAdapter.CommitUpgrade(RCCPT_UpgradeKind.Engine, level);
                yield return null;
                float live = vehicle.Engine.maximumTorqueAsNM;
                if (Mathf.Abs(live - predicted) > 1f)
                {
                    statMathOk = false;
                    statNote = "level " + level + " predicted=" + predicted + " live=" + live;
                }
            }
            Assert("stat-math-matches-rccp", statMathOk, statNote);

            // Reset engine to 0, then commit the brake slot with an engine preview pending:
            // the engine level in the loadout must stay 0.
            statAdapter.CommitUpgrade(RCCPT_UpgradeKind.Engine, 0);
            // One frame lets the engine reset to level 0 apply before the preview scenario is set
            // up.
            yield return null;

            statAdapter.CommitUpgrade(RCCPT_UpgradeKind.Engine, 0);
            // Brake starts at level 0, so the later commit to level 1 is a real change made while
            // the engine preview is pending.
            statAdapter.CommitUpgrade(RCCPT_UpgradeKind.Brake, 0);
            yield return null;
            statAdapter.PreviewUpgrade(RCCPT_UpgradeKind.Engine, 5);  // leave a pending preview
            statAdapter.CommitUpgrade(RCCPT_UpgradeKind.Brake, 1);
            yield return null;
            // The engine level read back through the adapter must still be 0, despite the level-5
            // preview that was pending during the brake commit.
            int loadedEngine = statAdapter.GetUpgradeLevel(RCCPT_UpgradeKind.Engine);
            Assert("commit-does-not-bake-previews", loadedEngine == 0,
                   "engineLevelInLoadout=" + loadedEngine + " (expected 0)");
            // Brake is put back to level 0 so later checks see the base state.
            statAdapter.CommitUpgrade(RCCPT_UpgradeKind.Brake, 0);

            // 14. Stat bars follow the staged cart.
            controller.Session.ProjectCartOntoVehicle();
            yield return null;
            RCCPT_StatPanel statPanel = FindAnyObjectByType<RCCPT_StatPanel>();
            if (statPanel != null)
            {
                controller.Session.ClearCart();
                yield return null;

                // Unlike the entry in check 4, this one carries an explicit price of 1.
                RCCPT_CartEntry stagedEngineL2 = new RCCPT_CartEntry
                {
                    slot = RCCPT_CartSlot.UpgradeEngine,
                    category = RCCPT_Category.Engine,
                    entryId = "engine_lv2",
                    displayName = "LEVEL 2",
                    price = 1,
                    upgradeKind = RCCPT_UpgradeKind.Engine,
                    fromLevel = 0,
                    targetLevel = 2
                };
                controller.Session.SetCategory(RCCPT_Category.Engine);
                controller.Session.Click(stagedEngineL2);
                yield return null;

                // The refresh is forced after the click. The realtime wait that follows is
                // independent of the time scale.
                statPanel.Refresh();
                yield return null;
                // Smoothing eases the level bar, so let it settle before reading.
                yield return new WaitForSecondsRealtime(1.0f);

                // Level 2 of a 5-step ladder reads 2/5.
                float levelFill = -1f;
                // If several engine rows exist, the last one with a fill image wins. levelFill
                // stays -1 when none matches, and then the check fails.
                foreach (RCCPT_StatPanel.StatRow row in statPanel.rows)
                {
                    if (row != null && row.kind == RCCPT_UpgradeKind.Engine && row.solidFill != null)
                    {
                        levelFill = row.solidFill.fillAmount;
                    }
                }
                // 2 / 5 = 0.4, and a tolerance of 0.01 is allowed.
                Assert("stat-bar-follows-cart", Mathf.Abs(levelFill - 0.4f) < 0.01f,
                       "fill=" + levelFill + " (expected 0.40 for staged level 2 of 5)");

                controller.Session.ClearCart();
                yield return null;
            }
            else
            {
                Assert("stat-bar-follows-cart", false, "no RCCPT_StatPanel in scene");
            }

            // 15. Info panel first show displays.
            RCCPT_TunerUI liveUI = FindAnyObjectByType<RCCPT_TunerUI>();
            // Null when there is no UI or the UI has no info panel assigned.
            RCCPT_InfoPanel probeInfo = liveUI != null ? liveUI.infoPanel : null;
            if (probeInfo != null)
            {
                // Cleared first so the Show below is the first one since the reset. One frame
                // later the panel root must be active.
                probeInfo.Clear();
                yield return null;
                probeInfo.Show("PROBE", "first show must stick");
                yield return null;
                Assert("info-panel-first-show",
                       probeInfo.panelRoot != null && probeInfo.panelRoot.activeSelf,
                       "activeSelf=" + (probeInfo.panelRoot != null && probeInfo.panelRoot.activeSelf));
                probeInfo.Clear();
            }
            else
            {
                Assert("info-panel-first-show", false, "no RCCPT_InfoPanel in scene");
            }

            // 16. Checkout review locks the cart against hover/click.
            RCCPT_CartEntry lockProbeEntry = MakeWheelEntry(1);
            // The cart is emptied before entering review, so the count being held is zero.
            controller.Session.ClearCart();
            yield return null;
            // While in checkout review, the hover and click below must not change the cart count.
            // The check also fails when no wheel entry could be built.
            controller.Session.EnterCheckoutReview();
            yield return null;
            int cartBeforeLock = controller.Session.Cart.Count;
            if (lockProbeEntry != null)
            {
                controller.Session.Hover(lockProbeEntry);
                controller.Session.Click(lockProbeEntry);
            }
            yield return null;
            bool lockHeld = controller.Session.Cart.Count == cartBeforeLock;
            Assert("cart-lock-blocks-mutation", lockProbeEntry != null && lockHeld,
                   "before=" + cartBeforeLock + " after=" + controller.Session.Cart.Count);
            // Leaving review afterwards returns the session to normal editing for the next checks.
            controller.Session.LeaveCheckoutReview();
            yield return null;

            // 17. Custom color: buying the unlock applies the paint; a second color
            // applies instantly.
            controller.Wallet.SetBalance(50000);
            controller.Session.ClearCart();
            yield return null;
            // Null when the catalogs or their paint catalog are missing.
            RCCPT_PaintCatalog paintCatalog = controller.Catalogs != null ? controller.Catalogs.paint : null;
            // The check runs only when custom color is enabled with a positive price, so the
            // unlock has to go through a paid checkout.
            if (paintCatalog != null && paintCatalog.enableCustomColor && paintCatalog.customColorPrice > 0)
            {
                Color customColor = new Color(0.2f, 0.9f, 0.45f, 1f);
                controller.Session.Click(MakeCustomColorEntry(paintCatalog, customColor));
                // Staged means the Paint slot holds an entry with the custom color id.
                bool customStaged = controller.Session.Cart.Get(RCCPT_CartSlot.Paint) != null
                              && controller.Session.Cart.Get(RCCPT_CartSlot.Paint).entryId == RCCPT_PaintCatalog.CustomColorEntryId;
                RCCPT_PurchaseResult customResult = controller.Session.Checkout();
                yield return new WaitForSeconds(0.2f);
                Color appliedPaint = controller.Adapter.GetCurrentPaint();
                // The applied paint is compared per RGB channel within 0.02. Alpha is not
                // compared.
                bool colorApplied = Mathf.Abs(appliedPaint.r - customColor.r) < 0.02f
                                    && Mathf.Abs(appliedPaint.g - customColor.g) < 0.02f
                                    && Mathf.Abs(appliedPaint.b - customColor.b) < 0.02f;
                bool unlockOwned = controller.Ownership.IsOwnedGlobal(paintCatalog.CustomColorOwnershipKey);

                // Second color shifts instantly.
                Color secondColor = new Color(0.85f, 0.3f, 0.1f, 1f);
                // With the unlock now owned, the second custom color is expected to apply without
                // staging. Only the red channel (0.85) is compared.
                controller.Session.Click(MakeCustomColorEntry(paintCatalog, secondColor));
                yield return new WaitForSeconds(0.2f);
                bool secondInstant = controller.Session.Cart.Count == 0
                                     && Mathf.Abs(controller.Adapter.GetCurrentPaint().r - secondColor.r) < 0.02f;
                Assert("custom-color-checkout",
                       customStaged && customResult == RCCPT_PurchaseResult.Success && colorApplied && unlockOwned && secondInstant,
                       "staged=" + customStaged + " result=" + customResult + " applied=" + colorApplied
                       + " owned=" + unlockOwned + " instant=" + secondInstant);
            }
            else
            {
                Assert("custom-color-checkout", false, "Custom color not authored on the paint catalog.");
            }

            // 18. Paint finish: buy + commit persists per vehicle, stock restores authored.
            if (paintCatalog != null && paintCatalog.finishes.Count > 0 && controller.Adapter.SupportsPaintFinish())
            {
                // Only the first authored finish is exercised.
                RCCPT_PaintCatalog.FinishEntry finish = paintCatalog.finishes[0];
                // A free finish is staged at price 0, which is why both Success and Free are
                // accepted as outcomes.
                controller.Session.Click(new RCCPT_CartEntry
                {
                    slot = RCCPT_CartSlot.PaintFinish,
                    category = RCCPT_Category.Paint,
                    entryId = finish.id,
                    displayName = finish.displayName,
                    price = finish.isFree ? 0 : finish.price,
                    ownershipKey = paintCatalog.GetOwnershipKey(finish),
                    metallicPayload = finish.metallic,
                    smoothnessPayload = finish.smoothness,
                    clearcoatPayload = finish.clearcoat
                });
                RCCPT_PurchaseResult finishResult = controller.Session.Checkout();
                yield return new WaitForSeconds(0.2f);

                // Metallic and smoothness read back from the applied material must each be within
                // 0.005 of the finish values.
                bool materialApplied = controller.Adapter.TryGetAppliedFinish(out float appliedMetallic, out float appliedSmoothness)
                                       && Mathf.Abs(appliedMetallic - finish.metallic) < 0.005f
                                       && Mathf.Abs(appliedSmoothness - finish.smoothness) < 0.005f;
                RCCPT_VehicleFinishRecord record = controller.Session.GetCommittedPaintFinish();
                bool recordWritten = record != null && record.active && record.finishId == finish.id;
                bool persisted = false;
                // The save is reloaded from PlayerPrefs. Any active finish record for this
                // session's vehicle id counts as persisted. The finish id is not compared here.
                RCCPT_SaveSystem reload = new RCCPT_SaveSystem(new RCCPT_PlayerPrefsBackend(RCCPT_PlayerPrefsBackend.DefaultKey));
                foreach (RCCPT_VehicleFinishRecord r in reload.Data.vehicleFinishes)
                {
                    if (r.vehicleId == controller.Session.VehicleGuid && r.active) { persisted = true; }
                }
                Assert("finish-commit-applies-and-persists",
                       (finishResult == RCCPT_PurchaseResult.Success || finishResult == RCCPT_PurchaseResult.Free)
                       && materialApplied && recordWritten && persisted,
                       "result=" + finishResult + " material=" + materialApplied + " record=" + recordWritten + " persisted=" + persisted);

                // Stock control restores the authored finish and clears the record.
                controller.Session.Click(new RCCPT_CartEntry
                {
                    slot = RCCPT_CartSlot.PaintFinish,
                    category = RCCPT_Category.Paint,
                    entryId = RCCPT_PaintCatalog.StockFinishEntryId,
                    displayName = RCCPT_Strings.FinishStock,
                    price = 0,
                    finishStockPayload = true
                });
                yield return new WaitForSeconds(0.2f);
                // Returns -1 when no paint material exposes _Smoothness. In that case "restored"
                // only requires that an applied finish can be read.
                float authoredSmoothness = ReadAuthoredSmoothness(vehicle);
                bool restored = controller.Adapter.TryGetAppliedFinish(out _, out float restoredSmoothness)
                                && (authoredSmoothness < 0f || Mathf.Abs(restoredSmoothness - authoredSmoothness) < 0.005f);
                RCCPT_VehicleFinishRecord cleared = controller.Session.GetCommittedPaintFinish();
                // A missing record and an inactive one both count as cleared.
                bool recordCleared = cleared == null || !cleared.active;
                Assert("finish-stock-restores", restored && recordCleared,
                       "restored=" + restored + " (authored=" + authoredSmoothness + ") recordCleared=" + recordCleared);
            }
            else
            {
                // Both ids are recorded as failures, so the report holds the same test ids whether
                // or not finishes are available.
                Assert("finish-commit-applies-and-persists", false, "No finishes authored or vehicle lacks finish-capable body materials.");
                Assert("finish-stock-restores", false, "Skipped with the finish commit test.");
            }

            // 19. Exit opt-ins: closing the garage enables control, starts the engine and
            // registers the vehicle as the player vehicle.
            controller.CloseGarage();
            yield return null;
            // The three exit opt-ins are saved before being forced on, and they are restored after
            // the assertion.
            bool priorRegister = controller.registerAsPlayerAfterExit;
            bool priorEngineFlag = controller.startEngineAfterExit;
            bool priorInputs = controller.enableInputsAfterExit;
            controller.registerAsPlayerAfterExit = true;
            controller.startEngineAfterExit = true;
            controller.enableInputsAfterExit = true;
            // The global:: prefix is needed because inside namespace QualeVo.RCCP.Tuner a bare
            // RCCP resolves to the enclosing namespace. Control and engine are turned off first,
            // so only the exit opt-ins can turn them back on.
            global::RCCP.SetControl(vehicle, false);
            global::RCCP.SetEngine(vehicle, false);
            yield return null;
            controller.OpenGarage(vehicle);
            yield return null;
            controller.CloseGarage();
            // A 0.3 s wait lets the post-exit actions run before the vehicle state is read.
            yield return new WaitForSeconds(0.3f);

            // All three opt-ins must have taken effect: control enabled, engine running, and this
            // vehicle registered as the scene's active player vehicle.
            bool overridesApplied = vehicle.canControl
                                    && vehicle.Engine != null && vehicle.Engine.engineRunning
                                    && RCCP_SceneManager.Instance != null
                                    && RCCP_SceneManager.Instance.activePlayerVehicle == vehicle;
            Assert("post-exit-overrides", overridesApplied,
                   "canControl=" + vehicle.canControl + " engine=" + (vehicle.Engine != null && vehicle.Engine.engineRunning) +
                   " registered=" + (RCCP_SceneManager.Instance != null && RCCP_SceneManager.Instance.activePlayerVehicle == vehicle));

            // The opt-ins are restored whether the assertion passed or failed.
            controller.registerAsPlayerAfterExit = priorRegister;
            controller.startEngineAfterExit = priorEngineFlag;
            controller.enableInputsAfterExit = priorInputs;

            // 20. UI close fade: contentRoot deactivates after the configured duration.
            RCCPT_TunerUI closeFadeUI = FindAnyObjectByType<RCCPT_TunerUI>();
            // Skipped, with a recorded failure, when no UI or content root exists.
            if (closeFadeUI != null && closeFadeUI.contentRoot != null)
            {
                controller.OpenGarage(vehicle);
                yield return null;
                controller.CloseGarage();
                // The content root must be inactive within 0.5 real seconds of the close.
                yield return new WaitForSecondsRealtime(0.5f);
                Assert("ui-close-fade-deactivates", !closeFadeUI.contentRoot.activeSelf,
                       "contentRoot.activeSelf=" + closeFadeUI.contentRoot.activeSelf + " after 0.5s");
            }
            else
            {
                Assert("ui-close-fade-deactivates", false, "no RCCPT_TunerUI/contentRoot in scene");
            }

            // Reached only after every check has run. The early setup failures call Finish on
            // their own paths.
            Finish();
        }

        /// <summary>
        /// Returns null when catalogs or the paint catalog are missing, or when the index is at or
        /// beyond the entry count. A free entry is staged at price 0, and the ownership key comes
        /// from the catalog.
        /// </summary>
        private RCCPT_CartEntry MakePaintEntry(int catalogIndex)
        {
            RCCPT_PaintCatalog paint = controller.Catalogs != null ? controller.Catalogs.paint : null;
            if (paint == null || catalogIndex >= paint.entries.Count) { return null; }
            RCCPT_PaintCatalog.Entry entry = paint.entries[catalogIndex];
            return new RCCPT_CartEntry
            {
                slot = RCCPT_CartSlot.Paint,
                category = RCCPT_Category.Paint,
                entryId = entry.id,
                displayName = entry.displayName,
                price = entry.isFree ? 0 : entry.price,
                colorPayload = entry.color,
                ownershipKey = paint.GetOwnershipKey(entry)
            };
        }

        /// <summary>
        /// Same rules as the paint helper. The catalog's wheel index goes into indexPayload, which
        /// the wheel checks compare against the adapter and the loadout.
        /// </summary>
        private RCCPT_CartEntry MakeWheelEntry(int catalogIndex)
        {
            RCCPT_WheelCatalog wheels = controller.Catalogs != null ? controller.Catalogs.wheels : null;
            if (wheels == null || catalogIndex >= wheels.entries.Count) { return null; }
            RCCPT_WheelCatalog.Entry entry = wheels.entries[catalogIndex];
            return new RCCPT_CartEntry
            {
                slot = RCCPT_CartSlot.Wheels,
                category = RCCPT_Category.Wheels,
                entryId = entry.id,
                displayName = entry.displayName,
                price = entry.isFree ? 0 : entry.price,
                indexPayload = entry.wheelIndex,
                ownershipKey = wheels.GetOwnershipKey(entry)
            };
        }

        /// <summary>
        /// Always targets the Paint slot with the custom color id and the catalog's unlock price
        /// and key, so each call differs only in the color payload.
        /// </summary>
        private static RCCPT_CartEntry MakeCustomColorEntry(RCCPT_PaintCatalog catalog, Color color)
        {
            return new RCCPT_CartEntry
            {
                slot = RCCPT_CartSlot.Paint,
                category = RCCPT_Category.Paint,
                entryId = RCCPT_PaintCatalog.CustomColorEntryId,
                displayName = RCCPT_Strings.CustomColorName,
                price = catalog.customColorPrice,
                ownershipKey = catalog.CustomColorOwnershipKey,
                colorPayload = color
            };
        }

        /// <summary>
        /// Returns the _Smoothness of the first paint material that has the property. Returns -1
        /// when there is no vehicle, customizer, paint manager or paint list, or when no material
        /// has it.
        /// </summary>
        private static float ReadAuthoredSmoothness(RCCP_CarController vehicle)
        {
            if (vehicle == null || vehicle.Customizer == null || vehicle.Customizer.PaintManager == null
                || vehicle.Customizer.PaintManager.paints == null)
            {
                return -1f;
            }
            foreach (RCCP_VehicleUpgrade_Paint paint in vehicle.Customizer.PaintManager.paints)
            {
                if (paint != null && paint.paintMaterial != null && paint.paintMaterial.HasProperty("_Smoothness"))
                {
                    return paint.paintMaterial.GetFloat("_Smoothness");
                }
            }
            return -1f;
        }

        /// <summary>
        /// Returns the radius of the first wheel entry that has a Unity wheel collider, or -1 when
        /// none does. The vehicle itself must be non-null.
        /// </summary>
        private static float FirstWheelRadius(RCCP_CarController vehicle)
        {
            if (vehicle.AllWheelColliders != null)
            {
                foreach (RCCP_WheelCollider wheelCollider in vehicle.AllWheelColliders)
                {
                    if (wheelCollider != null && wheelCollider.WheelCollider != null)
                    {
                        return wheelCollider.WheelCollider.radius;
                    }
                }
            }
            return -1f;
        }

        /// <summary>
        /// Counts listeners that are enabled and sit on objects active in the hierarchy. No sort
        /// order is requested because only the total matters.
        /// </summary>
        private static int CountEnabledListeners()
        {
            int count = 0;
            AudioListener[] listeners = FindObjectsByType<AudioListener>(FindObjectsSortMode.None);
            foreach (AudioListener listener in listeners)
            {
                if (listener.enabled && listener.gameObject.activeInHierarchy) { count++; }
            }
            return count;
        }

        /// <summary>
        /// Appends the result, bumps exactly one counter, and logs a line such as "[RCCPT Probe]
        /// FAIL cart-holds-wheel (count=0)". The parenthesised note is omitted when the note is
        /// empty.
        /// </summary>
        private void Assert(string id, bool pass, string note)
        {
            report.results.Add(new Result { id = id, pass = pass, note = note });
            if (pass) { report.passed++; } else { report.failed++; }
            Debug.Log("[RCCPT Probe] " + (pass ? "PASS " : "FAIL ") + id + (string.IsNullOrEmpty(note) ? "" : " (" + note + ")"));
        }

        private void Finish()
        {
            // Creating the directory is harmless when it already exists. The fixed file name means
            // each run overwrites the previous report, written as indented JSON.
            string dir = Path.Combine(Application.persistentDataPath, "RCCPT_TunerProbe");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "report_latest.json");
            File.WriteAllText(path, JsonUtility.ToJson(report, true));
            Debug.Log("[RCCPT Probe] DONE — " + report.passed + " passed, " + report.failed + " failed → " + path);
        }
    }
}
