/*
 * Shows the cards of the session's current category and keeps a pool of cloned cards in step with
 * a freshly built list of candidate cart entries. Bind subscribes to session, cart, wallet and
 * ownership events, and most of them lead to Refresh. Refresh builds candidates from the catalogs,
 * grows the pool when needed, hides surplus cards and binds each shown card with the state from
 * ResolveState. A category change runs an out-then-in alpha fade driven by Update, and
 * ShowCategory swaps the content at the point of zero alpha. The paint mode and decal location are
 * held on the strip, reset by Bind and changed through cloned mode buttons.
 */
using System.Collections.Generic;
using QualeVo.RCCP.Tuner;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QualeVo.RCCP.Garage
{
    /// <summary>
    /// The item cards of the current category: pooled clones of a disabled RCCPT_ItemCard template,
    /// each bound to a cart candidate built from the catalog and to its resolved visual state.
    /// Paint offers the COLORS / CUSTOM / FINISH modes, decals a location row; Tuning shows no cards.
    /// Cards are re-resolved whenever the cart, wallet, ownership, the session's projection onto the
    /// car or a checkout changes, and the strip fades out and in on a category switch.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Item Strip")]
    public class RCCPT_ItemStrip : RCCPT_UIComponent
    {
        [Header("Wired by the canvas builder")]
        [Tooltip("Disabled RCCPT_ItemCard clone source.")]
        public GameObject cardTemplate;
        [Tooltip("Parent for the cloned cards.")]
        public Transform cardContainer;
        [Tooltip("Faded out and in on a category switch.")]
        public CanvasGroup cardGroup;
        [Tooltip("Paint-mode / decal-location row root (Paint and Decal categories only).")]
        public GameObject modeRow;
        [Tooltip("Disabled mode button clone source: root Image + Button, child 'Label' TMP.")]
        public GameObject modeButtonTemplate;
        [Tooltip("Parent for the cloned mode buttons.")]
        public Transform modeContainer;
        [Tooltip("Paint CUSTOM mode panel.")]
        public RCCPT_CustomColorPanel customColorPanel;
        [Tooltip("Hover description panel.")]
        public RCCPT_InfoPanel infoPanel;

        /// <summary>
        /// None means no fade is running, Out means fading towards alpha 0, and In means fading
        /// back to 1.
        /// </summary>
        private enum FadePhase { None, Out, In }

        private RCCPT_TunerSession session;
        /// <summary>
        /// The controller is kept so Unbind detaches from the same wallet and ownership objects it
        /// subscribed to, even if Controller later returns something else.
        /// </summary>
        private RCCPT_TunerController boundController;
        /// <summary>
        /// The pool only grows. Refresh adds clones but never removes them, and surplus cards are
        /// just hidden.
        /// </summary>
        private readonly List<RCCPT_ItemCard> cards = new List<RCCPT_ItemCard>();
        /// <summary>
        /// Mode buttons are destroyed and recreated on every RebuildModeRow.
        /// </summary>
        private readonly List<GameObject> modeButtons = new List<GameObject>();
        private RCCPT_Category shownCategory;
        private RCCPT_PaintMode paintMode = RCCPT_PaintMode.Colors;
        private RCCPT_DecalLocation decalLocation = RCCPT_DecalLocation.Front;
        /// <summary>
        /// The entry last hover-previewed by the session. It is compared by slot and id, not by
        /// reference.
        /// </summary>
        private RCCPT_CartEntry previewed;
        private FadePhase fadePhase = FadePhase.None;
        /// <summary>
        /// The unscaled time from which the current fade phase measures its progress.
        /// </summary>
        private float fadeStart;
        /// <summary>
        /// The category to show once the out-fade reaches alpha 0. A newer switch during the fade
        /// overwrites it.
        /// </summary>
        private RCCPT_Category pendingCategory;

        // ------------------------------------------------------------------ binding

        public void Bind(RCCPT_TunerSession target)
        {
            // Unbinding first means a repeated Bind never subscribes twice.
            Unbind();
            session = target;
            paintMode = RCCPT_PaintMode.Colors;
            decalLocation = RCCPT_DecalLocation.Front;
            fadePhase = FadePhase.None;
            // Restores the card group in case an earlier fade was cut short, which would otherwise
            // leave the cards transparent or unclickable.
            if (cardGroup != null) { cardGroup.alpha = 1f; cardGroup.blocksRaycasts = true; }
            // With a null session the strip stays unbound, and the cards it already shows are left
            // as they are.
            if (session == null) return;

            session.OnCategoryChanged += HandleCategoryChanged;
            session.Cart.OnChanged += Refresh;
            session.OnEquippedOwned += Refresh;
            session.OnProjectionChanged += Refresh;
            session.OnCheckoutCompleted += HandleCheckoutCompleted;
            session.OnHoverPreview += HandleHoverPreview;
            session.OnHoverCleared += HandleHoverCleared;
            boundController = Controller;
            if (boundController != null)
            {
                boundController.Wallet.OnBalanceChanged += Refresh;
                boundController.Ownership.OnOwnershipChanged += Refresh;
            }
            if (customColorPanel != null) customColorPanel.Bind(session);

            // The first category is shown at once, without a fade.
            ShowCategory(session.CurrentCategory);
        }

        private void OnDestroy() { Unbind(); }

        private void Unbind()
        {
            if (session != null)
            {
                session.OnCategoryChanged -= HandleCategoryChanged;
                session.Cart.OnChanged -= Refresh;
                session.OnEquippedOwned -= Refresh;
                session.OnProjectionChanged -= Refresh;
                session.OnCheckoutCompleted -= HandleCheckoutCompleted;
                session.OnHoverPreview -= HandleHoverPreview;
                session.OnHoverCleared -= HandleHoverCleared;
            }
            if (boundController != null)
            {
                boundController.Wallet.OnBalanceChanged -= Refresh;
                boundController.Ownership.OnOwnershipChanged -= Refresh;
                boundController = null;
            }
            for (int i = 0; i < cards.Count; i++)
                if (cards[i] != null) cards[i].ClearEvents();
            previewed = null;
            session = null;
        }

        // ------------------------------------------------------------------ category / modes

        private void HandleCategoryChanged(RCCPT_Category category)
        {
            RCCPT_Theme theme = Theme;
            // Without a theme the fade lasts 0.08 s.
            float duration = theme != null ? theme.categoryFadeDuration : 0.08f;
            // An inactive component gets no Update, so a fade started there would never finish and
            // the new category would never appear. In that case, and when animations are off or
            // the duration is zero, the switch is immediate.
            bool animate = (theme == null || theme.enableAnimations) && duration > 0f && cardGroup != null && isActiveAndEnabled;
            if (!animate) { ShowCategory(category); return; }

            pendingCategory = category;
            // A switch during a running fade continues the out-fade from the current alpha.
            if (fadePhase != FadePhase.Out) fadeStart = Time.unscaledTime - (1f - cardGroup.alpha) * duration;
            fadePhase = FadePhase.Out;
            // Cards of the outgoing category cannot be clicked while the fade runs. Clicks return
            // once the in-fade completes.
            cardGroup.blocksRaycasts = false;
        }

        private void Update()
        {
            if (fadePhase == FadePhase.None || cardGroup == null) return;
            // The 0.01 s floor prevents division by zero if the theme's duration drops to 0 during
            // a fade.
            float duration = Mathf.Max(0.01f, Theme != null ? Theme.categoryFadeDuration : 0.08f);
            float t = Mathf.Clamp01((Time.unscaledTime - fadeStart) / duration);
            if (fadePhase == FadePhase.Out)
            {
                cardGroup.alpha = 1f - t;
                if (t < 1f) return;
                // The content is swapped at alpha 0, so the change is never visible.
                ShowCategory(pendingCategory);
                fadePhase = FadePhase.In;
                // The timer restarts so the in-fade rises from 0 to 1 over a full duration.
                fadeStart = Time.unscaledTime;
                return;
            }
            cardGroup.alpha = t;
            if (t >= 1f)
            {
                fadePhase = FadePhase.None;
                cardGroup.blocksRaycasts = true;
            }
        }

        private void ShowCategory(RCCPT_Category category)
        {
            shownCategory = category;
            RCCPT_PaintCatalog paint = Catalogs != null ? Catalogs.paint : null;
            // A mode the catalog does not offer falls back to COLORS.
            if (paint == null
                || (paintMode == RCCPT_PaintMode.Custom && !paint.enableCustomColor)
                || (paintMode == RCCPT_PaintMode.Finish && paint.finishes.Count == 0))
                paintMode = RCCPT_PaintMode.Colors;

            // The row is rebuilt after the fallback above, so the highlighted button matches the
            // mode actually in use.
            RebuildModeRow();

            if (customColorPanel != null)
            {
                // The custom colour panel is visible only for Paint in CUSTOM mode and is hidden
                // in every other case.
                if (category == RCCPT_Category.Paint && paintMode == RCCPT_PaintMode.Custom) customColorPanel.Show();
                else customColorPanel.Hide();
            }
            Refresh();
        }

        private void RebuildModeRow()
        {
            // Destroy takes effect at the end of the frame. Disabling the buttons first keeps them
            // out of view and out of the layout until then.
            for (int i = 0; i < modeButtons.Count; i++)
                if (modeButtons[i] != null) { modeButtons[i].SetActive(false); Destroy(modeButtons[i]); }
            modeButtons.Clear();

            bool paintRow = shownCategory == RCCPT_Category.Paint;
            bool decalRow = shownCategory == RCCPT_Category.Decal;
            if (modeRow != null) modeRow.SetActive(paintRow || decalRow);
            // The row's visibility is still set when the template or container is missing, but no
            // buttons are created.
            if (modeButtonTemplate == null || modeContainer == null) return;

            if (paintRow)
            {
                RCCPT_PaintCatalog paint = Catalogs != null ? Catalogs.paint : null;
                // COLORS is always offered. CUSTOM and FINISH follow the same catalog rules as the
                // fallback in ShowCategory.
                AddModeButton("PaintMode_Colors", RCCPT_Strings.PaintModeColors, paintMode == RCCPT_PaintMode.Colors, () => SetPaintMode(RCCPT_PaintMode.Colors));
                if (paint != null && paint.enableCustomColor)
                    AddModeButton("PaintMode_Custom", RCCPT_Strings.PaintModeCustom, paintMode == RCCPT_PaintMode.Custom, () => SetPaintMode(RCCPT_PaintMode.Custom));
                if (paint != null && paint.finishes.Count > 0)
                    AddModeButton("PaintMode_Finish", RCCPT_Strings.PaintModeFinish, paintMode == RCCPT_PaintMode.Finish, () => SetPaintMode(RCCPT_PaintMode.Finish));
            }
            else if (decalRow)
            {
                // One button per decal location, labelled with the upper-cased value name, for
                // example "FRONT".
                foreach (RCCPT_DecalLocation location in System.Enum.GetValues(typeof(RCCPT_DecalLocation)))
                {
                    // A foreach loop variable is fresh on each iteration, so each lambda sets its
                    // own location.
                    AddModeButton("DecalLocation_" + location, location.ToString().ToUpperInvariant(), decalLocation == location, () => SetDecalLocation(location));
                }
            }
        }

        private void AddModeButton(string objectName, string label, bool active, UnityEngine.Events.UnityAction onClick)
        {
            GameObject button = Instantiate(modeButtonTemplate, modeContainer);
            button.name = objectName;
            // The template is disabled, so each clone is switched on explicitly.
            button.SetActive(true);
            Transform labelTransform = button.transform.Find("Label");
            TMP_Text labelText = labelTransform != null ? labelTransform.GetComponent<TMP_Text>() : null;
            if (labelText != null) labelText.text = label;
            Image background = button.GetComponent<Image>();
            // The current choice is drawn in the accent colour and the others in the card colour.
            // Without a theme the template's colours remain.
            if (background != null && Theme != null) background.color = active ? Theme.accent : Theme.cardBg;
            Button buttonComponent = button.GetComponent<Button>();
            if (buttonComponent != null)
            {
                buttonComponent.onClick.RemoveAllListeners();
                buttonComponent.onClick.AddListener(onClick);
            }
            modeButtons.Add(button);
        }

        private void SetPaintMode(RCCPT_PaintMode mode)
        {
            // Mode clicks are ignored outside the Browsing state and when no session is bound.
            if (session == null || session.CurrentState != RCCPT_TunerSession.State.Browsing) return;
            paintMode = mode;
            // Re-showing the same category rebuilds the row and the cards without a fade.
            ShowCategory(shownCategory);
        }

        private void SetDecalLocation(RCCPT_DecalLocation location)
        {
            if (session == null || session.CurrentState != RCCPT_TunerSession.State.Browsing) return;
            decalLocation = location;
            ShowCategory(shownCategory);
        }

        // ------------------------------------------------------------------ cards

        private void HandleCheckoutCompleted(RCCPT_PurchaseResult result) { Refresh(); }

        /// <summary>Rebuilds the candidates of the shown category and re-resolves every card.</summary>
        public void Refresh()
        {
            if (session == null) return;
            List<RCCPT_CartEntry> candidates = BuildCandidates();

            // The pool grows until it matches the candidate count, but only while both template
            // and container exist. For example, 7 candidates with 5 cards adds 2 clones; a later
            // list of 3 candidates hides cards 3 to 6.
            while (cards.Count < candidates.Count && cardTemplate != null && cardContainer != null)
                cards.Add(Instantiate(cardTemplate, cardContainer).GetComponent<RCCPT_ItemCard>());

            for (int i = 0; i < cards.Count; i++)
            {
                RCCPT_ItemCard card = cards[i];
                // The candidate at a destroyed card's position is not shown.
                if (card == null) continue;
                if (i >= candidates.Count)
                {
                    card.ClearEvents();
                    card.gameObject.SetActive(false);
                    continue;
                }
                RCCPT_CartEntry candidate = candidates[i];
                card.gameObject.name = "Card_" + candidate.entryId;
                card.gameObject.SetActive(true);
                // Hover callbacks are reassigned on every refresh and route to the info panel.
                card.OnHoverTextRequested = ShowInfo;
                card.OnHoverTextCleared = ClearInfo;
                card.Bind(session, candidate, ResolveState(candidate));
                card.SetPreviewing(IsPreviewed(candidate));
            }
        }

        private void ShowInfo(RCCPT_CartEntry entry) { if (infoPanel != null) infoPanel.ShowFor(entry); }

        private void ClearInfo() { if (infoPanel != null) infoPanel.Clear(); }

        private void HandleHoverPreview(RCCPT_CartEntry entry)
        {
            previewed = entry;
            for (int i = 0; i < cards.Count; i++)
                if (cards[i] != null && cards[i].gameObject.activeSelf) cards[i].SetPreviewing(IsPreviewed(cards[i].Candidate));
        }

        private void HandleHoverCleared()
        {
            previewed = null;
            // All pooled cards are cleared here, hidden ones included.
            for (int i = 0; i < cards.Count; i++)
                if (cards[i] != null) cards[i].SetPreviewing(false);
        }

        private bool IsPreviewed(RCCPT_CartEntry candidate)
        {
            // Refresh creates new candidate objects each time, so matching is done on slot and
            // entryId rather than on the object reference.
            return previewed != null && candidate != null && previewed.slot == candidate.slot && previewed.entryId == candidate.entryId;
        }

        private RCCPT_CatalogSet Catalogs => Controller != null ? Controller.Catalogs : null;

        private List<RCCPT_CartEntry> BuildCandidates()
        {
            List<RCCPT_CartEntry> list = new List<RCCPT_CartEntry>();
            RCCPT_CatalogSet catalogs = Catalogs;
            // An empty list hides every card.
            if (catalogs == null) return list;

            switch (shownCategory)
            {
                case RCCPT_Category.Paint:
                    // CUSTOM mode and a missing paint catalog produce no cards.
                    if (catalogs.paint == null || paintMode == RCCPT_PaintMode.Custom) break;
                    if (paintMode == RCCPT_PaintMode.Finish)
                    {
                        // A default FinishEntry supplies the metallic, smoothness and clearcoat
                        // values of the free stock finish, which always comes first in FINISH
                        // mode.
                        RCCPT_PaintCatalog.FinishEntry factory = new RCCPT_PaintCatalog.FinishEntry();
                        list.Add(new RCCPT_CartEntry
                        {
                            slot = RCCPT_CartSlot.PaintFinish,
                            category = RCCPT_Category.Paint,
                            entryId = RCCPT_PaintCatalog.StockFinishEntryId,
                            displayName = RCCPT_Strings.FinishStock,
                            price = 0,
                            finishStockPayload = true,
                            metallicPayload = factory.metallic,
                            smoothnessPayload = factory.smoothness,
                            clearcoatPayload = factory.clearcoat
                        });
                    }
                    // The slot passed here decides which half of the paint catalog AddEntries
                    // keeps. Categories without a case, such as Tuning, return an empty list.
                    AddEntries(list, catalogs.paint, paintMode == RCCPT_PaintMode.Finish ? RCCPT_CartSlot.PaintFinish : RCCPT_CartSlot.Paint);
                    break;
                case RCCPT_Category.Wheels: AddEntries(list, catalogs.wheels, RCCPT_CartSlot.Wheels); break;
                case RCCPT_Category.Spoiler: AddEntries(list, catalogs.spoilers, RCCPT_CartSlot.Spoiler); break;
                case RCCPT_Category.Siren: AddEntries(list, catalogs.sirens, RCCPT_CartSlot.Siren); break;
                case RCCPT_Category.Decal: AddEntries(list, catalogs.decals, DecalSlot(decalLocation)); break;
                case RCCPT_Category.Neon: AddEntries(list, catalogs.neons, RCCPT_CartSlot.Neon); break;
                case RCCPT_Category.Engine:
                    AddUpgradeLevels(list, RCCPT_Category.Engine, RCCPT_UpgradeKind.Engine, catalogs.upgrades);
                    break;
                case RCCPT_Category.Brake:
                    AddUpgradeLevels(list, RCCPT_Category.Brake, RCCPT_UpgradeKind.Brake, catalogs.upgrades);
                    break;
                case RCCPT_Category.Handling:
                    AddUpgradeLevels(list, RCCPT_Category.Handling, RCCPT_UpgradeKind.Handling, catalogs.upgrades);
                    break;
                case RCCPT_Category.Speed:
                    AddUpgradeLevels(list, RCCPT_Category.Speed, RCCPT_UpgradeKind.Speed, catalogs.upgrades);
                    break;
            }
            return list;
        }

        /// <summary>One candidate per authored entry, carrying that entry's payload.</summary>
        private void AddEntries(List<RCCPT_CartEntry> list, RCCPT_CatalogBase catalog, RCCPT_CartSlot slot)
        {
            if (catalog == null) return;
            for (int i = 0; i < catalog.EntryCount; i++)
            {
                RCCPT_CatalogEntryBase entry = catalog.GetEntryAt(i);
                // The paint catalog lists its swatches, then its finishes; each mode shows its own kind.
                if (entry == null || (entry is RCCPT_PaintCatalog.FinishEntry) != (slot == RCCPT_CartSlot.PaintFinish)) continue;
                RCCPT_CartEntry candidate = FromEntry(catalog, entry, slot);
                // Only the payload matching the entry's type is filled in. Any other type keeps
                // just the base fields from FromEntry.
                switch (entry)
                {
                    case RCCPT_PaintCatalog.Entry paint: candidate.colorPayload = paint.color; break;
                    case RCCPT_PaintCatalog.FinishEntry finish:
                        candidate.metallicPayload = finish.metallic;
                        candidate.smoothnessPayload = finish.smoothness;
                        candidate.clearcoatPayload = finish.clearcoat;
                        break;
                    case RCCPT_WheelCatalog.Entry wheel: candidate.indexPayload = wheel.wheelIndex; break;
                    case RCCPT_SpoilerCatalog.Entry spoiler: candidate.indexPayload = spoiler.index; break;
                    case RCCPT_SirenCatalog.Entry siren: candidate.indexPayload = siren.index; break;
                    case RCCPT_DecalCatalog.Entry decal: candidate.materialPayload = decal.material; break;
                    case RCCPT_NeonCatalog.Entry neon: candidate.materialPayload = neon.material; break;
                }
                list.Add(candidate);
            }
        }

        private RCCPT_CartEntry FromEntry(RCCPT_CatalogBase catalog, RCCPT_CatalogEntryBase entry, RCCPT_CartSlot slot)
        {
            return new RCCPT_CartEntry
            {
                slot = slot,
                category = catalog.Category,
                entryId = entry.id,
                displayName = entry.displayName,
                icon = entry.icon,
                price = entry.isFree ? 0 : entry.price,
                ownershipKey = catalog.GetOwnershipKey(entry)
            };
        }

        /// <summary>Stock (level 0) and levels 1-5, priced up the ladder from the owned level.</summary>
        private void AddUpgradeLevels(List<RCCPT_CartEntry> list, RCCPT_Category category, RCCPT_UpgradeKind kind, RCCPT_UpgradeCatalog upgrades)
        {
            if (upgrades == null || Controller == null) return;
            // All levels are priced relative to the owned level reported by the checkout service.
            int owned = Controller.Checkout.GetEffectiveOwnedLevel(session.VehicleGuid, kind);
            for (int level = 0; level <= RCCPT_CustomizerAdapter.MaxUpgradeLevel; level++)
            {
                // Levels at or below the owned level cost 0. For example, with level 2 owned,
                // levels 0 to 2 are free and level 4 is priced by GetLadderPrice(kind, 2, 4).
                int price = level <= owned ? 0 : upgrades.GetLadderPrice(kind, owned, level);
                // A level the ladder can't price is not offered.
                if (price < 0) continue;
                list.Add(new RCCPT_CartEntry
                {
                    slot = RCCPT_StatPanel.SlotFor(kind),
                    category = category,
                    entryId = kind.ToString().ToLowerInvariant() + "_lv" + level,
                    displayName = level == 0 ? RCCPT_Strings.Stock : "LEVEL " + level,
                    price = price,
                    upgradeKind = kind,
                    fromLevel = owned,
                    targetLevel = level
                });
            }
        }

        private static RCCPT_CartSlot DecalSlot(RCCPT_DecalLocation location)
        {
            switch (location)
            {
                case RCCPT_DecalLocation.Back: return RCCPT_CartSlot.DecalBack;
                case RCCPT_DecalLocation.Left: return RCCPT_CartSlot.DecalLeft;
                case RCCPT_DecalLocation.Right: return RCCPT_CartSlot.DecalRight;
                // Any location other than Back, Left or Right maps to the front slot.
                default: return RCCPT_CartSlot.DecalFront;
            }
        }

        private static bool IsUpgrade(RCCPT_CartSlot slot)
        {
            return slot == RCCPT_CartSlot.UpgradeEngine || slot == RCCPT_CartSlot.UpgradeBrake
                || slot == RCCPT_CartSlot.UpgradeHandling || slot == RCCPT_CartSlot.UpgradeSpeed;
        }

        private RCCPT_ItemCard.ItemVisualState ResolveState(RCCPT_CartEntry candidate)
        {
            // The cart is looked up per slot. The card shows InCart only when that slot holds this
            // exact entry id.
            RCCPT_CartEntry inCart = session.Cart.Get(candidate.slot);
            if (inCart != null && inCart.entryId == candidate.entryId) return RCCPT_ItemCard.ItemVisualState.InCart;
            // States are checked in a fixed order: InCart, then Equipped, Owned, Unaffordable and
            // finally Unowned.
            if (IsEquipped(candidate)) return RCCPT_ItemCard.ItemVisualState.Equipped;

            RCCPT_CheckoutService checkout = Controller.Checkout;
            // An upgrade counts as owned when its target level is at or below the owned level. Any
            // other item counts as owned when it is free or its ownership key is owned.
            bool owned = IsUpgrade(candidate.slot)
                ? candidate.targetLevel <= checkout.GetEffectiveOwnedLevel(session.VehicleGuid, candidate.upgradeKind)
                : candidate.price <= 0 || checkout.IsEffectivelyOwnedGlobal(candidate.ownershipKey);
            if (owned) return RCCPT_ItemCard.ItemVisualState.Owned;

            // Affordability is tested against the economy-adjusted price, falling back to the raw
            // price when Economy is null.
            int effective = Economy != null ? Economy.GetEffectivePrice(candidate.price) : candidate.price;
            if (!Controller.Wallet.CanAfford(effective)) return RCCPT_ItemCard.ItemVisualState.Unaffordable;
            return RCCPT_ItemCard.ItemVisualState.Unowned;
        }

        /// <summary>True when the car's committed loadout shows this candidate.</summary>
        private bool IsEquipped(RCCPT_CartEntry candidate)
        {
            RCCPT_CustomizerAdapter adapter = Controller.Adapter;
            switch (candidate.slot)
            {
                case RCCPT_CartSlot.Paint:
                {
                    Color current = adapter.GetCurrentPaint();
                    // Red, green and blue must each be within 0.004 of the candidate colour, and
                    // alpha is not compared.
                    return adapter.HasPaint()
                        && Mathf.Abs(current.r - candidate.colorPayload.r) < 0.004f
                        && Mathf.Abs(current.g - candidate.colorPayload.g) < 0.004f
                        && Mathf.Abs(current.b - candidate.colorPayload.b) < 0.004f;
                }
                case RCCPT_CartSlot.PaintFinish:
                {
                    RCCPT_VehicleFinishRecord record = session.GetCommittedPaintFinish();
                    bool custom = record != null && record.active;
                    // The stock candidate is equipped when no active finish record exists. Any
                    // other finish is equipped only when the active record's finishId equals its
                    // entry id.
                    return candidate.finishStockPayload ? !custom : custom && record.finishId == candidate.entryId;
                }
                case RCCPT_CartSlot.Wheels: return adapter.GetCurrentWheel() == candidate.indexPayload;
                case RCCPT_CartSlot.Spoiler: return adapter.GetCurrentSpoiler() == candidate.indexPayload;
                case RCCPT_CartSlot.Siren: return adapter.GetCurrentSiren() == candidate.indexPayload;
                // Neon and decals compare material references.
                case RCCPT_CartSlot.Neon: return adapter.GetCurrentNeon() == candidate.materialPayload;
                case RCCPT_CartSlot.DecalFront: return adapter.GetCurrentDecal(RCCPT_DecalLocation.Front) == candidate.materialPayload;
                case RCCPT_CartSlot.DecalBack: return adapter.GetCurrentDecal(RCCPT_DecalLocation.Back) == candidate.materialPayload;
                case RCCPT_CartSlot.DecalLeft: return adapter.GetCurrentDecal(RCCPT_DecalLocation.Left) == candidate.materialPayload;
                case RCCPT_CartSlot.DecalRight: return adapter.GetCurrentDecal(RCCPT_DecalLocation.Right) == candidate.materialPayload;
                // The default case covers the upgrade slots. Any other slot is reported as not
                // equipped.
                default: return IsUpgrade(candidate.slot) && adapter.GetUpgradeLevel(candidate.upgradeKind) == candidate.targetLevel;
            }
        }
    }
}
