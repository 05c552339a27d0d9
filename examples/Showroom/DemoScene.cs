/*
 * Assembles the showroom in code and keeps handles to the parts the console needs. Build first
 * makes the decal and neon materials, passes them to DemoCatalogs for the catalogs and settings,
 * and registers the wheel sets. Only then does it build the car, the scene manager, the camera
 * rig, the HUD, the tuner controller and finally the overlay, so settings and wheel sets exist
 * before any of these objects wake. BuildCar nests the customiser managers under the car and gives
 * each one the renderers and option objects it switches between. DescribeCar reads the live
 * objects back into the text the console prints for the car and camera.
 */
using System.Globalization;
using System.Text;
using QualeVo.RCCP.Tuner;
using UnityEngine;

namespace Showroom
{
    /// <summary>
    /// The demo scene, as the engine would load it: a car of the vehicle package with paint, wheels
    /// and wheel sets of different radii, spoilers, sirens, decals, neons, upgrades and tuning; the
    /// gameplay camera, HUD and scene manager; the demo content and settings; the tuner controller
    /// (opening on start) and the overlay from the canvas builder. Objects are built inactive, wired,
    /// then switched on, as a loaded scene wakes.
    /// </summary>
    public class DemoScene
    {
        /// <summary>The car's authored save identity (serialized in the scene, so it is the same every start).</summary>
        public const string CarGuid = "5f1c0d3e9a7b4c2e8d6f0a1b2c3d4e5f";

        /// <summary>
        /// The car is set once by Build. DescribeCar dereferences it without a null check.
        /// </summary>
        public RCCP_CarController Car;
        public RCCPT_TunerController Controller;
        public RCCPT_TunerUI UI;
        public RCCP_Camera GameplayCamera;
        public RCCP_UIManager Hud;
        /// <summary>
        /// The body's shared material. Each spoiler gets its own copy of it made in BuildCar, so
        /// changes to this instance do not reach the spoilers.
        /// </summary>
        public Material BodyMaterial;

        /// <summary>
        /// The flag goes straight to DemoCatalogs.BuildSettings and chooses the JSON file save
        /// backend.
        /// </summary>
        public static DemoScene Build(bool jsonFileBackend = false)
        {
            DemoScene scene = new DemoScene();
            // The car paint shader lists the four properties the body material and DescribeCar
            // use. The unlit shader lists only base colour and texture.
            Shader carPaint = new Shader("Demo/CarPaint", "_BaseColor", "_Metallic", "_Smoothness", "_ClearcoatStrength");
            Shader unlit = new Shader("Demo/Unlit", "_BaseColor", "_MainTex");

            // These arrays are shared by the catalogs and by the car's decal and neon managers.
            // Their order fixes both the catalog entry order and the prices derived from it.
            Material[] decals = { Mat(unlit, "Racing Stripe", Color.white), Mat(unlit, "Flames", new Color(1f, 0.4f, 0f)), Mat(unlit, "Number 7", Color.black) };
            Material[] neons = { Mat(unlit, "Blue Glow", new Color(0.2f, 0.4f, 1f)), Mat(unlit, "Red Glow", Color.red), Mat(unlit, "Green Glow", Color.green) };

            RCCPT_CatalogSet catalogs = DemoCatalogs.Build(decals, neons);
            // The returned settings are not kept here. Registration is what makes them reachable.
            DemoCatalogs.BuildSettings(catalogs, jsonFileBackend);
            // Registered before the car is built and before any tuner component wakes, so the
            // wheel set list exists when the wheel catalog's indices 0 to 2 are used.
            Resources.Register(RCCP_ChangableWheels.ResourcePath, BuildWheelSets());

            // The stock finish: a light grey with metallic 0.22, smoothness 0.95 and clearcoat 1.
            // DescribeCar prints these values until a paint or finish changes them.
            scene.BodyMaterial = Mat(carPaint, "CarPaint", new Color(0.75f, 0.75f, 0.78f));
            scene.BodyMaterial.SetFloat("_Metallic", 0.22f);
            scene.BodyMaterial.SetFloat("_Smoothness", 0.95f);
            scene.BodyMaterial.SetFloat("_ClearcoatStrength", 1f);
            scene.Car = BuildCar(scene.BodyMaterial, carPaint, unlit, decals, neons);

            // The scene manager is told which car the player drives. It is created after the car
            // so it can point at the finished controller.
            RCCP_SceneManager manager = new GameObject("RCCP_SceneManager").AddComponent<RCCP_SceneManager>();
            manager.activePlayerVehicle = scene.Car;

            // The rig stays inactive until its camera child and target are in place, so
            // RCCP_Camera starts with a vehicle to follow.
            GameObject rig = new GameObject("RCCP_CameraRig");
            rig.SetActive(false);
            scene.GameplayCamera = rig.AddComponent<RCCP_Camera>();
            GameObject cameraObject = new GameObject("GameplayCamera", typeof(Camera), typeof(AudioListener));
            // The MainCamera tag is what lets Camera.main, read in DescribeCar, find this camera.
            cameraObject.tag = "MainCamera";
            cameraObject.transform.SetParent(rig.transform, false);
            // The rig starts 7 units behind the origin and 2.5 units up, above and behind the car,
            // which is built at the origin.
            rig.transform.position = new Vector3(0f, 2.5f, -7f);
            scene.GameplayCamera.cameraTarget.playerVehicle = scene.Car;
            rig.SetActive(true);

            // The HUD is wired while inactive. The mobile controls are switched off before the
            // canvas becomes active, so they never show.
            GameObject hud = new GameObject("RCCP_Canvas");
            hud.SetActive(false);
            scene.Hud = hud.AddComponent<RCCP_UIManager>();
            scene.Hud.dashboard = Child("Dashboard", hud.transform);
            scene.Hud.mobileControllers = Child("MobileControllers", hud.transform);
            scene.Hud.mobileControllers.SetActive(false);
            hud.SetActive(true);

            // openOnStart is set while the object is inactive, so the value is in place before the
            // controller's startup code runs.
            GameObject controllerObject = new GameObject("RCCPT_TunerController");
            controllerObject.SetActive(false);
            scene.Controller = controllerObject.AddComponent<RCCPT_TunerController>();
            scene.Controller.openOnStart = true;
            controllerObject.SetActive(true);

            // The overlay is built last, after the controller exists. The returned UI is what
            // ShowroomConsole.Screen walks.
            scene.UI = RCCPT_CanvasBuilder.Build();
            return scene;
        }

        /// <summary>
        /// Every material gets _BaseColor, and its name doubles as the decal or neon display name
        /// and as the label DescribeCar prints.
        /// </summary>
        private static Material Mat(Shader shader, string name, Color color)
        {
            Material material = new Material(shader) { name = name };
            material.SetColor("_BaseColor", color);
            return material;
        }

        /// <summary>
        /// SetParent with false keeps the new object's local position at zero relative to its
        /// parent, so callers set local offsets afterwards.
        /// </summary>
        private static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Creates a named child under the parent and adds one component of the given type to it.
        /// </summary>
        private static T Part<T>(string name, Transform parent) where T : Component
        {
            return Child(name, parent).AddComponent<T>();
        }

        /// <summary>
        /// Assigns sharedMaterial, so renderers given the same material use one instance. For
        /// example, the four decal renderers all start on decal_Null. localBoundsSize stands for
        /// the part's size.
        /// </summary>
        private static MeshRenderer Renderer(string name, Transform parent, Material material, Vector3 size)
        {
            MeshRenderer renderer = Part<MeshRenderer>(name, parent);
            renderer.sharedMaterial = material;
            renderer.localBoundsSize = size;
            return renderer;
        }

        /// <summary>
        /// Each set pairs an inactive model with a radius. Bounds are set to the diameter, so
        /// Sport17's 0.34 radius gives a 0.68 cube.
        /// </summary>
        private static RCCP_ChangableWheels BuildWheelSets()
        {
            RCCP_ChangableWheels sets = ScriptableObject.CreateInstance<RCCP_ChangableWheels>();
            string[] names = { "Sport17", "Rally18", "DeepDish19" };
            // The radii grow with the rim size in the names (17, 18, 19). The catalog's wheelIndex
            // 0 to 2 reaches them in this order.
            float[] radii = { 0.34f, 0.36f, 0.38f };
            sets.wheels = new RCCP_ChangableWheels.ChangableWheel[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                GameObject model = new GameObject("WheelModel_" + names[i], typeof(MeshRenderer));
                model.GetComponent<MeshRenderer>().localBoundsSize = Vector3.one * radii[i] * 2f;
                model.SetActive(false);
                sets.wheels[i] = new RCCP_ChangableWheels.ChangableWheel { model = model, radius = radii[i] };
            }
            return sets;
        }

        /// <summary>
        /// The car stays inactive until every part is attached and wired, and is switched on at the
        /// end. Components therefore wake with their references already set.
        /// </summary>
        private static RCCP_CarController BuildCar(Material body, Shader carPaint, Shader unlit, Material[] decals, Material[] neons)
        {
            GameObject car = new GameObject("RCCP_DemoSportsCar", typeof(Rigidbody));
            car.SetActive(false);
            RCCP_CarController controller = car.AddComponent<RCCP_CarController>();
            RCCPT_VehicleId id = car.AddComponent<RCCPT_VehicleId>();
            // The guid is written by overwriting from JSON, as a serialized field is restored at
            // scene load. Only the guid key is present, so the other fields keep their values.
            JsonUtility.FromJsonOverwrite("{\"guid\":\"" + CarGuid + "\"}", id);
            id.displayName = "Demo Sports Car";
            car.AddComponent<RCCPT_PaintFinishApplier>();

            Transform t = car.transform;
            // The body box is 1.9 wide, 1.3 high and 4.3 long. DescribeCar finds it by the child
            // name "Body", so that name must stay.
            MeshRenderer bodyRenderer = Renderer("Body", t, body, new Vector3(1.9f, 1.3f, 4.3f));
            bodyRenderer.transform.localPosition = new Vector3(0f, 0.75f, 0f);

            // DescribeCar reads these fields back, so 420 NM and 250 KM/H are the numbers it shows
            // at start.
            RCCP_Engine engine = Part<RCCP_Engine>("Engine", t);
            engine.engineRunning = true;
            engine.maximumTorqueAsNM = 420f;
            engine.maximumSpeed = 250f;
            Part<RCCP_Stability>("Stability", t).tractionHelperStrength = 0.4f;
            // a = 0 builds the front axle at z +1.35 with 3200 brake torque. a = 1 builds the rear
            // axle at -1.35 with 2400. Each axle gets a left wheel at x -0.8 and a right wheel at
            // +0.8.
            for (int a = 0; a < 2; a++)
            {
                RCCP_Axle axle = Part<RCCP_Axle>(a == 0 ? "FrontAxle" : "RearAxle", t);
                axle.transform.localPosition = new Vector3(0f, 0.33f, a == 0 ? 1.35f : -1.35f);
                axle.maxBrakeTorque = a == 0 ? 3200f : 2400f;
                axle.leftWheelCollider = Wheel(a == 0 ? "WheelFL" : "WheelRL", axle.transform, -0.8f);
                axle.rightWheelCollider = Wheel(a == 0 ? "WheelFR" : "WheelRR", axle.transform, 0.8f);
            }
            // Both damage components sit on one child named "Damage".
            GameObject damage = Child("Damage", t);
            damage.AddComponent<RCCP_Damage>();
            damage.AddComponent<RCCP_DamageMechanics>();
            // The two headlights are created here and handed to the customization manager near the
            // end of BuildCar.
            Light[] headlights = { Part<Light>("HeadlightL", t), Part<Light>("HeadlightR", t) };

            Transform customizer = Part<RCCP_Customizer>("Customizer", t).transform;
            Part<RCCP_VehicleUpgrade_PaintManager>("PaintManager", customizer);
            // The paint component is placed by finding the child named "PaintManager" that was
            // just created, so the name passed to Part and the Find string must match.
            RCCP_VehicleUpgrade_Paint painter = Part<RCCP_VehicleUpgrade_Paint>("BodyPaint", customizer.Find("PaintManager"));
            painter.paintRenderer = bodyRenderer;
            // The painter writes to the body's _BaseColor property, the same one Mat initialised.
            painter.id = "_BaseColor";
            Part<RCCP_VehicleUpgrade_WheelManager>("WheelManager", customizer);

            Transform upgrades = Part<RCCP_VehicleUpgrade_UpgradeManager>("UpgradeManager", customizer).transform;
            // Each upgrade component gets its own efficiency, ranging from 1.15 for speed to 1.5
            // for handling.
            Part<RCCP_VehicleUpgrade_Engine>("EngineUpgrade", upgrades).efficiency = 1.3f;
            Part<RCCP_VehicleUpgrade_Brake>("BrakeUpgrade", upgrades).efficiency = 1.25f;
            Part<RCCP_VehicleUpgrade_Handling>("HandlingUpgrade", upgrades).efficiency = 1.5f;
            Part<RCCP_VehicleUpgrade_Speed>("SpeedUpgrade", upgrades).efficiency = 1.15f;

            // The array order matches the spoiler catalog's index 0 and 1.
            RCCP_VehicleUpgrade_SpoilerManager spoilers = Part<RCCP_VehicleUpgrade_SpoilerManager>("SpoilerManager", customizer);
            string[] spoilerNames = { "Spoiler_Ducktail", "Spoiler_GTWing" };
            spoilers.spoilers = new RCCP_VehicleUpgrade_Spoiler[spoilerNames.Length];
            for (int i = 0; i < spoilerNames.Length; i++)
            {
                spoilers.spoilers[i] = Part<RCCP_VehicleUpgrade_Spoiler>(spoilerNames[i], spoilers.transform);
                // Each spoiler mesh gets a copy of the body material named SpoilerPaint rather
                // than the body material itself.
                spoilers.spoilers[i].bodyRenderer = Renderer("Mesh", spoilers.spoilers[i].transform, new Material(body) { name = "SpoilerPaint" }, new Vector3(1.6f, 0.3f, 0.4f));
                // Spoilers start hidden. DescribeCar's Shown reports the first active one, or
                // "none".
                spoilers.spoilers[i].gameObject.SetActive(false);
            }

            RCCP_VehicleUpgrade_SirenManager sirens = Part<RCCP_VehicleUpgrade_SirenManager>("SirenManager", customizer);
            string[] sirenNames = { "Siren_Lightbar", "Siren_DashLight" };
            sirens.sirens = new RCCP_VehicleUpgrade_Siren[sirenNames.Length];
            // Sirens are built in the siren catalog's index order and start hidden.
            for (int i = 0; i < sirenNames.Length; i++)
            {
                sirens.sirens[i] = Part<RCCP_VehicleUpgrade_Siren>(sirenNames[i], sirens.transform);
                sirens.sirens[i].gameObject.SetActive(false);
            }

            // The manager holds the same decal materials as the catalog. decal_Null has zero alpha
            // and is the empty state.
            RCCP_VehicleUpgrade_DecalManager decalManager = Part<RCCP_VehicleUpgrade_DecalManager>("DecalManager", customizer);
            decalManager.decals = decals;
            decalManager.decal_Null = Mat(unlit, "decal_Null", new Color(0f, 0f, 0f, 0f));
            // All four side renderers start on decal_Null, so DescribeCar prints "decal_Null" for
            // each side until a decal is applied.
            decalManager.decalRendererFront = Renderer("DecalFront", decalManager.transform, decalManager.decal_Null, Vector3.one * 0.1f);
            decalManager.decalRendererBack = Renderer("DecalBack", decalManager.transform, decalManager.decal_Null, Vector3.one * 0.1f);
            decalManager.decalRendererLeft = Renderer("DecalLeft", decalManager.transform, decalManager.decal_Null, Vector3.one * 0.1f);
            decalManager.decalRendererRight = Renderer("DecalRight", decalManager.transform, decalManager.decal_Null, Vector3.one * 0.1f);

            RCCP_VehicleUpgrade_NeonManager neonManager = Part<RCCP_VehicleUpgrade_NeonManager>("NeonManager", customizer);
            neonManager.neons = neons;
            // The renderer starts on the first neon material but inactive, and DescribeCar reports
            // "none" while it is inactive. neons must hold at least one material, or index 0
            // throws.
            neonManager.neonRenderer = Renderer("Neon", neonManager.transform, neons[0], new Vector3(1.8f, 0.05f, 4f));
            neonManager.neonRenderer.gameObject.SetActive(false);

            Part<RCCP_VehicleUpgrade_CustomizationManager>("CustomizationManager", customizer).headlights = headlights;

            // Activating the root wakes every part built above in one step, spoilers, sirens and
            // the neon renderer excepted, since those are still inactive themselves.
            car.SetActive(true);
            return controller;
        }

        /// <summary>
        /// All four wheels share radius 0.33, 0.2 suspension travel, and a spring of 45000 with
        /// damper 3500 at mid target. The stock model's 0.66 bounds equal that diameter.
        /// </summary>
        private static RCCP_WheelCollider Wheel(string name, Transform axle, float x)
        {
            GameObject wheel = Child(name, axle);
            wheel.transform.localPosition = new Vector3(x, 0f, 0f);
            WheelCollider collider = wheel.AddComponent<WheelCollider>();
            collider.radius = 0.33f;
            collider.suspensionDistance = 0.2f;
            collider.suspensionSpring = new JointSpring { spring = 45000f, damper = 3500f, targetPosition = 0.5f };
            RCCP_WheelCollider rccpWheel = wheel.AddComponent<RCCP_WheelCollider>();
            // The stock model renderer has no material. The wheel keeps its transform as
            // wheelModel, whose name DescribeCar prints.
            rccpWheel.wheelModel = Renderer("StockModel", wheel.transform, null, Vector3.one * 0.66f).transform;
            return rccpWheel;
        }

        // ------------------------------------------------------------------ what the car shows

        public string DescribeCar()
        {
            // Needs the scene from Build: Car, its Body child and its managers are dereferenced
            // without checks.
            StringBuilder sb = new StringBuilder();
            RCCP_CarController car = Car;
            sb.AppendLine("[Car] " + car.name + "  control=" + (car.canControl ? "on" : "off") + " engine=" + (car.Engine.engineRunning ? "running" : "off")
                          + " damage=" + (car.Damage.enabled ? "on" : "off"));
            Material paint = car.transform.Find("Body").GetComponent<MeshRenderer>().sharedMaterial;
            sb.AppendLine("  body: " + paint.name + " colour " + ShowroomConsole.Rgb(paint.GetColor("_BaseColor"))
                          + " metallic " + F(paint.GetFloat("_Metallic")) + " smoothness " + F(paint.GetFloat("_Smoothness"))
                          + " clearcoat " + F(paint.GetFloat("_ClearcoatStrength")));
            // Only the first wheel collider is read. All four are built by Wheel with the same
            // settings, so at start any one reflects the others.
            RCCP_WheelCollider wheel = car.AllWheelColliders[0];
            sb.AppendLine("  wheels: " + (wheel.wheelModel != null ? wheel.wheelModel.name : "none") + " radius " + F(wheel.WheelCollider.radius));
            sb.AppendLine("  spoiler: " + Shown(car.Customizer.SpoilerManager.spoilers) + "  siren: " + Shown(car.Customizer.SirenManager.sirens));
            RCCP_VehicleUpgrade_DecalManager decals = car.Customizer.DecalManager;
            sb.AppendLine("  decals: front " + decals.decalRendererFront.sharedMaterial.name + ", back " + decals.decalRendererBack.sharedMaterial.name
                          + ", left " + decals.decalRendererLeft.sharedMaterial.name + ", right " + decals.decalRendererRight.sharedMaterial.name);
            MeshRenderer neon = car.Customizer.NeonManager.neonRenderer;
            // The neon line depends on activeSelf, not on which material is set, because the
            // renderer keeps a material while hidden.
            sb.AppendLine("  neon: " + (neon.gameObject.activeSelf ? neon.sharedMaterial.name : "none"));
            sb.AppendLine("  torque " + F(car.Engine.maximumTorqueAsNM) + " NM, brake " + F(car.FrontAxle.maxBrakeTorque) + " NM, traction "
                          + F(car.Stability.tractionHelperStrength) + ", top speed " + F(car.Engine.maximumSpeed) + " KM/H");
            RCCP_CustomizationData tuning = car.Customizer.CustomizationManager.customizationData;
            sb.AppendLine("  tuning: camber " + F(tuning.cambersFront) + "/" + F(tuning.cambersRear) + ", ride " + F(tuning.suspensionTargetFront) + "/" + F(tuning.suspensionTargetRear)
                          + ", travel " + F(wheel.WheelCollider.suspensionDistance) + ", spring " + F(wheel.WheelCollider.suspensionSpring.spring)
                          + ", smoke " + ShowroomConsole.Rgb(tuning.wheelSmokeColor) + ", headlights " + ShowroomConsole.Rgb(tuning.headlightColor));
            // The camera position and field of view are added only while a camera director with a
            // garage camera is active.
            RCCPT_CameraDirector director = RCCPT_CameraDirector.ActiveDirector;
            Camera main = Camera.main;
            sb.AppendLine("[Camera] " + (main != null ? main.name : "none") + (director != null && director.GarageCamera != null
                ? " at " + director.GarageCamera.transform.position.ToString() + " fov " + F(director.GarageCamera.fieldOfView) : ""));
            // The audio line appears only when a UI audio component with a music source exists.
            // The sound count is added only when a one-shot has played.
            RCCPT_UIAudio audio = Object.FindAnyObjectByType<RCCPT_UIAudio>();
            if (audio != null && audio.musicSource != null)
                sb.AppendLine("[Audio] music " + (audio.musicSource.isPlaying ? "playing" : "stopped") + " volume " + F(audio.musicSource.volume)
                              + (audio.sfxSource != null && audio.sfxSource.lastOneShot != null ? ", last sound " + audio.sfxSource.lastOneShot.name + " (" + audio.sfxSource.oneShotCount + " played)" : ""));
            return sb.ToString();
        }

        /// <summary>
        /// Returns the name of the first active item in array order. Null entries are skipped, and
        /// "none" is returned when nothing is active, for example when all spoilers are hidden.
        /// </summary>
        private static string Shown(Component[] items)
        {
            foreach (Component item in items)
                if (item != null && item.gameObject.activeSelf) return item.name;
            return "none";
        }

        /// <summary>
        /// Prints up to three decimals with a dot whatever the culture. For example, 0.22 gives
        /// "0.22", 420 gives "420" and 1.33333 gives "1.333".
        /// </summary>
        private static string F(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
