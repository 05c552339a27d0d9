/*
 * Builds the demo's customisation content in memory as ScriptableObject instances rather than
 * loading it from assets. Build fills a catalog set with paint colours and finishes, wheel,
 * spoiler, siren, decal and neon entries, upgrade stage texts and a default tuning catalog, then
 * gives the entries ids. BuildShots makes the camera shot library and its category-to-shot table.
 * BuildSettings joins a catalog set, a new economy config and theme, and a new shot library into
 * one settings object and registers it under "RCCPT_Settings", so it has to run before anything
 * looks that name up. The decal and neon materials come from the caller, and DemoScene.Build hands
 * the same arrays to the car, so catalog entries and the car's managers refer to the same material
 * objects.
 */
using System.Collections.Generic;
using QualeVo.RCCP.Tuner;
using UnityEngine;

namespace Showroom
{
    /// <summary>
    /// The demo content the engine would load from assets: catalogs, economy, theme, shot library
    /// and the settings asset. Ids are left empty, as authored, and derived by EnsureEntryIds the
    /// way the editor's validation pass does.
    /// </summary>
    public static class DemoCatalogs
    {
        /// <summary>
        /// Both arrays must be non-null, because their Length is read without a check. Each
        /// material's name becomes the display name of its entry.
        /// </summary>
        public static RCCPT_CatalogSet Build(Material[] decals, Material[] neons)
        {
            // The asset name is only a label. Catalog contents are wired by reference through the
            // fields set below.
            RCCPT_CatalogSet set = ScriptableObject.CreateInstance<RCCPT_CatalogSet>();
            set.name = "RCCPT_DemoCatalogSet";

            // Each tuple becomes one colour entry. The tuples are listed from cheapest to most
            // expensive, and that listing order is the order in which entries are added.
            set.paint = ScriptableObject.CreateInstance<RCCPT_PaintCatalog>();
            (string name, Color color, int price)[] paints =
            {
                ("Factory White", new Color(0.95f, 0.95f, 0.95f), 0),
                ("Racing Red", new Color(0.85f, 0.05f, 0.05f), 800),
                ("Midnight Blue", new Color(0.05f, 0.1f, 0.35f), 900),
                ("Lime Green", new Color(0.45f, 0.85f, 0.1f), 900),
                ("Sunset Orange", new Color(1f, 0.45f, 0.05f), 1000),
                ("Graphite", new Color(0.2f, 0.2f, 0.22f), 1100),
                ("Royal Purple", new Color(0.4f, 0.1f, 0.55f), 1400),
                ("Gold Rush", new Color(0.85f, 0.65f, 0.15f), 2200),
                ("Pearl Pink", new Color(0.95f, 0.6f, 0.75f), 4000),
            };
            // isFree is derived from the price rather than authored. Only Factory White, at price
            // 0, comes out free. Racing Red at 800 gets isFree false.
            foreach (var p in paints)
                set.paint.entries.Add(new RCCPT_PaintCatalog.Entry { displayName = p.name, color = p.color, price = p.price, isFree = p.price == 0 });
            // Finishes hold material values, not a colour, and each has its own price. Matte sets
            // metallic 0 and smoothness 0.15.
            set.paint.finishes.Add(new RCCPT_PaintCatalog.FinishEntry { displayName = "Matte", metallic = 0f, smoothness = 0.15f, clearcoat = 0f, price = 1500 });
            // Chrome's clearcoat of 1.5 is above the 0..1 range the other finish values use.
            set.paint.finishes.Add(new RCCPT_PaintCatalog.FinishEntry { displayName = "Chrome", metallic = 1f, smoothness = 0.98f, clearcoat = 1.5f, price = 6000 });
            set.paint.finishes.Add(new RCCPT_PaintCatalog.FinishEntry { displayName = "Satin Metal", metallic = 0.7f, smoothness = 0.6f, clearcoat = 0.5f, price = 3000 });

            // wheelIndex 0, 1 and 2 follow the same order as the three wheel sets
            // DemoScene.BuildWheelSets registers: Sport17, Rally18 and DeepDish19.
            set.wheels = ScriptableObject.CreateInstance<RCCPT_WheelCatalog>();
            // The stock entry uses index -1, meaning no wheel set, and is marked free explicitly
            // because its price is never set.
            set.wheels.entries.Add(new RCCPT_WheelCatalog.Entry { displayName = "Stock Wheels", wheelIndex = -1, isFree = true });
            set.wheels.entries.Add(new RCCPT_WheelCatalog.Entry { displayName = "Sport 17", wheelIndex = 0, price = 3000 });
            set.wheels.entries.Add(new RCCPT_WheelCatalog.Entry { displayName = "Rally 18", wheelIndex = 1, price = 4500 });
            set.wheels.entries.Add(new RCCPT_WheelCatalog.Entry { displayName = "Deep Dish 19", wheelIndex = 2, price = 6000 });

            // Indices 0 and 1 follow the order of the spoiler objects BuildCar creates: Ducktail,
            // then GT Wing. Index -1 is the empty choice.
            set.spoilers = ScriptableObject.CreateInstance<RCCPT_SpoilerCatalog>();
            set.spoilers.entries.Add(new RCCPT_SpoilerCatalog.Entry { displayName = "No Spoiler", index = -1, isFree = true });
            set.spoilers.entries.Add(new RCCPT_SpoilerCatalog.Entry { displayName = "Ducktail", index = 0, price = 1500 });
            set.spoilers.entries.Add(new RCCPT_SpoilerCatalog.Entry { displayName = "GT Wing", index = 1, price = 3500 });

            // As with spoilers, 0 and 1 follow BuildCar's siren order (lightbar, then dash light),
            // and -1 stands for no siren.
            set.sirens = ScriptableObject.CreateInstance<RCCPT_SirenCatalog>();
            set.sirens.entries.Add(new RCCPT_SirenCatalog.Entry { displayName = "No Siren", index = -1, isFree = true });
            set.sirens.entries.Add(new RCCPT_SirenCatalog.Entry { displayName = "Lightbar", index = 0, price = 2000 });
            set.sirens.entries.Add(new RCCPT_SirenCatalog.Entry { displayName = "Dash Light", index = 1, price = 1200 });

            // The free "No Decal" entry carries no material. Every later entry wraps one of the
            // caller's decal materials.
            set.decals = ScriptableObject.CreateInstance<RCCPT_DecalCatalog>();
            set.decals.entries.Add(new RCCPT_DecalCatalog.Entry { displayName = "No Decal", isFree = true });
            // Prices repeat when there are more decals than prices. With i % 3, decals 0, 1 and 2
            // cost 800, 1200 and 600, and a fourth decal would cost 800 again.
            int[] decalPrices = { 800, 1200, 600 };
            for (int i = 0; i < decals.Length; i++)
                set.decals.entries.Add(new RCCPT_DecalCatalog.Entry { displayName = decals[i].name, material = decals[i], price = decalPrices[i % decalPrices.Length] });

            // The first neon entry is the free "none" choice. The materials follow it in array
            // order.
            set.neons = ScriptableObject.CreateInstance<RCCPT_NeonCatalog>();
            set.neons.entries.Add(new RCCPT_NeonCatalog.Entry { displayName = "No Neon", isFree = true });
            // Neon prices rise by 500 per position. The demo's three neons cost 2000, 2500 and
            // 3000.
            for (int i = 0; i < neons.Length; i++)
                set.neons.entries.Add(new RCCPT_NeonCatalog.Entry { displayName = neons[i].name, material = neons[i], price = 2000 + 500 * i });

            set.upgrades = ScriptableObject.CreateInstance<RCCPT_UpgradeCatalog>();
            // Each stage name starts the description for that level in all four upgrade lines.
            string[] stages = { "Street", "Sport", "Race", "Pro", "Elite" };
            // Indices 0 through 4 are written directly. Each description array must therefore hold
            // at least five elements, or the write throws IndexOutOfRangeException.
            for (int i = 0; i < 5; i++)
            {
                set.upgrades.engineDescriptions[i] = stages[i] + " engine: more torque across the rev range.";
                set.upgrades.brakeDescriptions[i] = stages[i] + " brakes: stronger bite, later braking.";
                set.upgrades.handlingDescriptions[i] = stages[i] + " handling: more grip through the corners.";
                set.upgrades.speedDescriptions[i] = stages[i] + " gearing: a higher top speed.";
            }

            // The tuning catalog keeps the values CreateInstance gives it, with nothing added.
            set.tuning = ScriptableObject.CreateInstance<RCCPT_TuningCatalog>();

            // Ids are derived only after every entry has been added, so each entry gets one. The
            // upgrade and tuning catalogs are not in this list and are not passed to
            // EnsureEntryIds.
            foreach (RCCPT_CatalogBase catalog in new RCCPT_CatalogBase[] { set.paint, set.wheels, set.spoilers, set.sirens, set.decals, set.neons })
                catalog.EnsureEntryIds();
            return set;
        }

        public static RCCPT_ShotLibrary BuildShots()
        {
            // Every shot except the overview sets distance, height and angles. The overview and
            // the side shot are the two with idleAutoOrbit on.
            RCCPT_ShotLibrary shots = ScriptableObject.CreateInstance<RCCPT_ShotLibrary>();
            shots.shots.Add(new RCCPT_CameraShot { kind = RCCPT_ShotKind.Overview, idleAutoOrbit = true });
            // Only the front-wheel shot overrides the field of view, narrowing it to 45.
            shots.shots.Add(new RCCPT_CameraShot { kind = RCCPT_ShotKind.FrontWheel, distanceMul = 1.4f, heightMul = 0.3f, yawDeg = -70f, pitchDeg = 5f, fov = 45f });
            shots.shots.Add(new RCCPT_CameraShot { kind = RCCPT_ShotKind.Rear, distanceMul = 2.2f, heightMul = 0.6f, yawDeg = 160f, pitchDeg = 14f });
            shots.shots.Add(new RCCPT_CameraShot { kind = RCCPT_ShotKind.Hood, distanceMul = 1.8f, heightMul = 0.9f, yawDeg = -15f, pitchDeg = 25f });
            shots.shots.Add(new RCCPT_CameraShot { kind = RCCPT_ShotKind.Side, distanceMul = 2.4f, heightMul = 0.5f, yawDeg = -90f, pitchDeg = 8f, idleAutoOrbit = true });
            shots.shots.Add(new RCCPT_CameraShot { kind = RCCPT_ShotKind.Top, distanceMul = 2.0f, heightMul = 1.6f, yawDeg = -30f, pitchDeg = 40f });
            // The underglow shot sits lowest, with heightMul 0.15 and pitch 2, which puts the
            // camera near the floor under the car.
            shots.shots.Add(new RCCPT_CameraShot { kind = RCCPT_ShotKind.Underglow, distanceMul = 2.0f, heightMul = 0.15f, yawDeg = -45f, pitchDeg = 2f });
            (RCCPT_Category, RCCPT_ShotKind)[] map =
            {
                (RCCPT_Category.Wheels, RCCPT_ShotKind.FrontWheel), (RCCPT_Category.Brake, RCCPT_ShotKind.FrontWheel),
                (RCCPT_Category.Engine, RCCPT_ShotKind.Hood), (RCCPT_Category.Speed, RCCPT_ShotKind.Rear),
                (RCCPT_Category.Spoiler, RCCPT_ShotKind.Rear), (RCCPT_Category.Handling, RCCPT_ShotKind.Side),
                (RCCPT_Category.Decal, RCCPT_ShotKind.Side), (RCCPT_Category.Tuning, RCCPT_ShotKind.Side),
                (RCCPT_Category.Siren, RCCPT_ShotKind.Top), (RCCPT_Category.Neon, RCCPT_ShotKind.Underglow),
            };
            // Several categories share one shot: Wheels and Brake both map to FrontWheel, and
            // Handling, Decal and Tuning all map to Side. A category not listed here gets no
            // entry.
            foreach (var m in map)
                shots.categoryMap.Add(new RCCPT_ShotLibrary.CategoryMap { category = m.Item1, shot = m.Item2 });
            return shots;
        }

        /// <summary>The settings asset, registered where RCCPT_Settings.Instance loads it from.</summary>
        public static RCCPT_Settings BuildSettings(RCCPT_CatalogSet catalogs, bool jsonFileBackend)
        {
            // Each call creates a new settings object, economy config, theme and shot library, and
            // registers the new settings under the fixed name.
            RCCPT_Settings settings = ScriptableObject.CreateInstance<RCCPT_Settings>();
            settings.name = "RCCPT_Settings";
            // The catalog set is stored by reference, so the object the caller built is the one
            // the settings hand out.
            settings.defaultCatalogSet = catalogs;
            settings.economyConfig = ScriptableObject.CreateInstance<RCCPT_EconomyConfig>();
            settings.theme = ScriptableObject.CreateInstance<RCCPT_Theme>();
            settings.shotLibrary = BuildShots();
            // Program passes true here when started with --json-save. Otherwise it passes false.
            settings.useJsonFileBackend = jsonFileBackend;
            // The name string must match the one the settings are looked up by. Registering under
            // another name would leave the lookup without this object.
            Resources.Register("RCCPT_Settings", settings);
            return settings;
        }
    }
}
