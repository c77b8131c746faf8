// Plays the part of Unity's scene files: builds the loading scene and the menu scene in C#,
// with every serialized field the game reads set as the inspector would hold it.
namespace Host
{
    using System.Linq;
    using Fennolix.Ads;
    using Fennolix.Components;
    using Fennolix.Core;
    using Fennolix.CoreUI;
    using Fennolix.CraftSystem;
    using Fennolix.Environment.CampData;
    using Fennolix.Environment.Common;
    using Fennolix.Environment.DepositData;
    using Fennolix.Environment.FishData;
    using Fennolix.Environment.ForestData;
    using Fennolix.Environment.Player;
    using Fennolix.Environment.Vehicles;
    using Fennolix.Environment.WellData;
    using Fennolix.BuildSystem;
    using Fennolix.GameOver;
    using Fennolix.InventorySystem;
    using Fennolix.LoadingScreen;
    using Fennolix.MainMenu;
    using Fennolix.Tools;
    using Fennolix.TutorialSystem;
    using com.heparo.terrain.toolkit;
    using UnityEngine;
    using UnityEngine.UI;

    public static class Scenes
    {
        /// <summary>
        /// The scene name that Session loads first, through SceneManager.LoadScene, once Register
        /// has run.
        /// </summary>
        public const string Loading = "LoadingScene";
        /// <summary>
        /// The scene name registered for BuildMenu.
        /// </summary>
        public const string Menu = "FennolixMenuScene";
        /// <summary>
        /// World height of the ocean's surface, set as the y position of the ocean trigger in
        /// BuildMenu.
        /// </summary>
        public const float OceanLevel = 58f;
        /// <summary>
        /// Width and length of the world terrain; the ocean trigger is twice this in each
        /// direction, so it reaches past every terrain edge.
        /// </summary>
        public const int WorldSize = 2400;
        /// <summary>
        /// Register names these from layer index 8 upward in this order: Ocean is 8, Terrain 9, and
        /// so on to StairsPosition at 15. Reordering the array changes every layer number.
        /// </summary>
        public static readonly string[] Layers =
            { "Ocean", "Terrain", "Buildable", "FoundationPosition", "WallPosition", "PillarPosition", "CeilingPosition", "StairsPosition" };

        /// <summary>
        /// Must run before either scene is built, because MakeTerrain and BuildMenu look layers up
        /// through LayerMask.NameToLayer by these names.
        /// </summary>
        public static void Register()
        {
            for (var i = 0; i < Layers.Length; i++)
            {
                Engine.LayerNames[8 + i] = Layers[i];
            }

            // Scenes are registered as builder methods, so each load runs the builder again and
            // makes fresh objects.
            UnityEngine.SceneManagement.SceneManager.RegisterScene(Loading, BuildLoading);
            UnityEngine.SceneManagement.SceneManager.RegisterScene(Menu, BuildMenu);
        }

        /// <summary>
        /// The loading scene holds only a canvas with the loading view and the loading component;
        /// Session keeps stepping frames until the menu scene it leads to shows a MainMenuView.
        /// </summary>
        private static void BuildLoading()
        {
            var canvas = Wiring.Make<Canvas>("LoadingCanvas", null, true);
            Wiring.Make<LoadingScreenView>("LoadingScreen", canvas.transform, true);
            var loading = Wiring.Make<LoadingComponent>("Loading", canvas.transform, true);
            new Wiring().Wire(loading);
        }

        /// <summary>
        /// Heightmap resolution must be a power of two plus one; the alphamap takes one less and
        /// detail half of that, with 16 per patch. For 129 that gives 128 and 64, for 513 it gives
        /// 512 and 256.
        /// </summary>
        private static Terrain MakeTerrain(string name, Transform parent, int resolution, float size, float height)
        {
            var terrain = Wiring.Make<Terrain>(name, parent);
            terrain.terrainData = new TerrainData { heightmapResolution = resolution, size = new Vector3(size, height, size) };
            terrain.terrainData.alphamapResolution = resolution - 1;
            terrain.terrainData.SetDetailResolution((resolution - 1) / 2, 16);
            // Shifting by half the size centres the terrain on the origin, so a 2400 terrain spans
            // -1200 to 1200 in x and z.
            terrain.transform.position = new Vector3(-size / 2, 0, -size / 2);
            // The collider shares the same TerrainData, so height samples and collisions agree.
            terrain.gameObject.AddComponent<TerrainCollider>().terrainData = terrain.terrainData;
            terrain.gameObject.layer = LayerMask.NameToLayer("Terrain");
            return terrain;
        }

        /// <summary>
        /// Builds the menu scene and the game world in one pass. The world and world canvas stay
        /// inactive until the game switches to them, and only after every root is wired are the
        /// layout fix-ups made that the views expect.
        /// </summary>
        private static void BuildMenu()
        {
            // Loaded first because later steps read Assets.TutorialTasks and Assets.ItemPrefab.
            Assets.Load();
            var w = new Wiring();

            // Cameras, terrains, light and sound.
            var menuCamera = Wiring.Make<Camera>("MenuCamera");
            // Tagged like the player's camera; only one of them is active at a time, since the
            // player starts inactive.
            menuCamera.tag = "MainCamera";
            menuCamera.transform.position = new Vector3(0, 120, -200);
            // The small terrain the menu shows, 400 wide and 200 high at the scene root; the
            // settings screen and the state switcher both get it.
            var startTerrain = MakeTerrain("StartTerrain", null, 129, 400, 200);
            var dayNight = w.MakeShared<DayNight>("DayNight");
            dayNight.sun = Wiring.Make<Light>("Sun", dayNight.transform);
            dayNight.sun.intensity = 1f;
            // The assignment returns the new material, so the same skybox goes to RenderSettings
            // and to the DayNight field.
            Wiring.Set(dayNight, "_skybox", RenderSettings.skybox = new Material());
            dayNight.currentTimeOfDay = 0.3f;
            // Left disabled, so Session.Show prints no time of day until the game enables it.
            dayNight.enabled = false;
            var sounds = w.MakeShared<SoundsManagerView>("Sounds");
            w.MakeShared<GoogleAdsManager>("GoogleAds");

            // The world, inactive until the game switches to it.
            var world = Wiring.Make("World");
            // One holder is shared by the world loaders, the world frame, the build view and the
            // inventory panel.
            var holder = Wiring.Make("CurrentWorld", world.transform).transform;
            // The world terrain: 513 samples over 2400 by 2400 with 600 height, under World so it
            // is hidden with it.
            var terrain = MakeTerrain("Terrain", world.transform, 513, WorldSize, 600);
            var ocean = Wiring.Make<BoxCollider>("Ocean", world.transform);
            ocean.isTrigger = true;
            // A thin trigger slab 0.2 thick with its centre at -0.1, so at position 58 it spans y
            // 57.8 to 58.0 and its top face sits exactly at OceanLevel.
            ocean.size = new Vector3(WorldSize * 2, 0.2f, WorldSize * 2);
            ocean.center = new Vector3(0, -0.1f, 0);
            ocean.transform.position = new Vector3(0, OceanLevel, 0);
            ocean.tag = "Ocean";
            ocean.gameObject.layer = LayerMask.NameToLayer("Ocean");
            // The generator and the toolkit share the terrain's GameObject; the generator is then
            // given the terrain and the ocean object.
            var landscape = w.Share(terrain.gameObject.AddComponent<LandscapeGenerator>());
            w.Share(terrain.gameObject.AddComponent<TerrainToolkit>());
            Wiring.Set(landscape, "_terrain", terrain);
            Wiring.Set(landscape, "_oceanGameObject", ocean.gameObject);
            var frame = w.MakeShared<WorldFrameView>("WorldFrame", world.transform);
            var frameObject = frame.gameObject;
            w.Share(frameObject.AddComponent<WorldEvolution>());
            w.Share(frameObject.AddComponent<ParticlesPoolView>());
            // Every loader sits on the world frame's object and gets the same world holder, so
            // whatever they load ends up under CurrentWorld.
            foreach (var loader in new MonoBehaviour[]
            {
                frameObject.AddComponent<ForestWorldLoader>(), frameObject.AddComponent<DepositWorldLoader>(),
                frameObject.AddComponent<WellWorldLoader>(), frameObject.AddComponent<FishWorldLoader>(),
                frameObject.AddComponent<CampWorldLoader>(), frameObject.AddComponent<ItemsInWorldLoader>(),
                frameObject.AddComponent<ConstructionsInWorldLoader>(), frameObject.AddComponent<CreaturesInWorldLoader>(),
            })
            {
                w.Share(loader);
                Wiring.Set(loader, "_currentWorldHolder", holder);
            }

            Wiring.Set(frame, "_currentWorldHolder", holder);

            // The player with its camera and hands.
            var player = Wiring.Make("Player");
            // Inactive until the game starts a world; the state switcher holds it as _player.
            player.SetActive(false);
            player.transform.position = new Vector3(0, 100, 0);
            player.AddComponent<Rigidbody>().mass = 1f;
            var capsule = player.AddComponent<CapsuleCollider>();
            // A capsule 2 high with radius 0.4; Session.GoTo lifts the player 1.05 above the
            // ground, just over half this height.
            capsule.height = 2f;
            capsule.radius = 0.4f;
            var playerView = w.Share(player.AddComponent<PlayerView>());
            var movement = w.Share(player.AddComponent<PlayerMovementView>());
            // The movement view is given the same collider and body made above.
            movement.capsuleCollider = capsule;
            movement.rigidbody = player.GetComponent<Rigidbody>();
            var mouseLook = w.Share(player.AddComponent<MouseLook>());
            var build = w.Share(player.AddComponent<PlayerBuildView>());
            var interactor = w.Share(player.AddComponent<PlayerObjectsInteractor>());
            var camera = Wiring.Make<Camera>("MainCamera", player.transform);
            camera.tag = "MainCamera";
            // The eye sits 0.8 above the player's centre; Session.GoTo aims from this camera's
            // position.
            camera.transform.localPosition = new Vector3(0, 0.8f, 0);
            // Both the interactor and the build view use this camera, not the menu camera.
            interactor.camera = camera;
            build.camera = camera.transform;
            Wiring.Set(build, "_currentWorldHolder", holder);
            var underwater = w.Share(camera.gameObject.AddComponent<UnderwaterCameraView>());
            // The view hides the water surface while the camera is under it; the ocean's collider stays for the generators.
            Wiring.Set(underwater, "_ocean", Wiring.Make<MeshRenderer>("Surface", ocean.transform).transform);
            var hands = w.Share(Wiring.Make<HandView>("Hands", camera.transform));
            // The hands' Animator is handed to Prefabs to get its clips.
            Prefabs.RegisterHandClips(hands.gameObject.AddComponent<Animator>());
            var area = Wiring.Make<PlayableAreaView>("PlayableArea", player.transform);
            // Layer 2 is Unity's built-in Ignore Raycast layer, so rays aimed at the world do not
            // hit this large sphere.
            area.gameObject.layer = 2;
            var sphere = area.gameObject.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            // A 60-unit trigger around the player.
            sphere.radius = 60f;
            // A LayerMask from GetMask for the Default layer only.
            Wiring.Set(playerView, "_sphereLayerMask", (LayerMask)LayerMask.GetMask("Default"));

            // The menu canvas with its four screens.
            var menuCanvas = Wiring.Make<Canvas>("MainMenuCanvas", null, true);
            // The four menu screens are children of MainMenu under the menu canvas.
            var menu = w.MakeShared<MainMenuView>("MainMenu", menuCanvas.transform, true);
            w.MakeShared<MainScreenView>("MainScreen", menu.transform, true);
            w.MakeShared<CharactersScreenView>("CharactersScreen", menu.transform, true);
            var worlds = w.MakeShared<WorldsScreenView>("WorldsScreen", menu.transform, true);
            var settings = w.MakeShared<SettingsScreenView>("SettingsScreen", menu.transform, true);
            // The settings screen gets the start terrain and menu camera.
            Wiring.Set(settings, "_startTerrain", startTerrain);
            Wiring.Set(settings, "_camera", menuCamera);

            // The world canvas: player interface, panels, joystick, look area and tutorial.
            var worldCanvas = Wiring.Make<Canvas>("WorldCanvas", null, true);
            // The look area covers the world canvas; Session.Drag and Session.Tap send their
            // pointer events to it.
            var look = Wiring.Make<CameraMoveRotator>("CameraArea", worldCanvas.transform, true);
            look.Player = player.transform;
            w.Share(look);
            w.Share(look.gameObject.AddComponent<InteractorAreaView>());
            var joystick = w.MakeShared<Joystick>("MobileJoystick", worldCanvas.transform, true);
            ((RectTransform)joystick.transform).sizeDelta = new Vector2(200, 200);
            // Panels the player opens sit under PlayerWorldUI; Session.Show reads slots and
            // recipes from them.
            var ui = w.MakeShared<PlayerWorldUIView>("PlayerWorldUI", worldCanvas.transform, true);
            w.MakeShared<PlayerUIView>("PlayerUI", ui.transform, true);
            var inventory = w.MakeShared<InventoryPanelView>("InventoryPanel", ui.transform, true);
            Wiring.Set(inventory, "_currentWorldHolder", holder);
            w.MakeShared<InventoryTooltipView>("InventoryTooltip", inventory.transform, true);
            var craft = w.MakeShared<CraftPanelView>("CraftPanel", ui.transform, true);
            w.MakeShared<CraftTooltipView>("CraftTooltip", craft.transform, true);
            w.MakeShared<BuildPanelView>("BuildPanel", ui.transform, true);
            w.MakeShared<SelectConstructionView>("SelectConstruction", ui.transform, true);
            w.MakeShared<InventoryCraftTabsView>("InventoryCraftTabs", ui.transform, true);
            w.MakeShared<VehiclesPanelView>("VehiclesPanel", ui.transform, true);
            w.MakeShared<GameOverPanelView>("GameOverPanel", worldCanvas.transform, true);
            // The tutorial gets references to the player, camera, joystick, look area and one item
            // prefab.
            var tutorial = w.MakeShared<TutorialView>("Tutorial", worldCanvas.transform, true);
            Wiring.Set(tutorial, "_tasks", Assets.TutorialTasks);
            Wiring.Set(tutorial, "_playerGameObject", player);
            Wiring.Set(tutorial, "_camera", camera.gameObject);
            Wiring.Set(tutorial, "_movementJoystick", joystick.transform);
            Wiring.Set(tutorial, "_cameraArea", look.transform);
            Wiring.Set(tutorial, "_cookie", Assets.ItemPrefab(44).gameObject);
            Wiring.Set(w.MakeShared<PlayerMovementLookTutorialView>("PlayerMovementLookTutorialView", tutorial.transform, true), "_player", player.transform);

            // The game's own roots.
            var core = w.MakeShared<CoreGameView>("CoreGame");
            // The core game root starts inactive, like the world.
            core.gameObject.SetActive(false);
            Wiring.Set(core, "_mainCamera", camera);
            var switcher = w.MakeShared<GameStateSwitcher>("GameStateSwitcher");
            Wiring.Set(switcher, "_mainMenuCanvas", menuCanvas);
            Wiring.Set(switcher, "_worldCanvas", worldCanvas);
            Wiring.Set(switcher, "_startTerrain", startTerrain);
            Wiring.Set(switcher, "_worldGameObject", world);
            Wiring.Set(switcher, "_player", player);
            Wiring.Set(switcher, "_mainMenuCamera", menuCamera.gameObject);
            // Both world roots are switched off last, after every reference to them has been set.
            worldCanvas.gameObject.SetActive(false);
            world.SetActive(false);

            // Prefabs.Fill and Assets.Fill run over every root before any wiring. The world canvas
            // is left out of the first WireAll pass, but its PlayerWorldUI and look area are
            // added, so the views read at the next step are wired first; the whole world canvas is
            // wired after the tutorial's fields are set.
            var roots = new[] { menuCanvas.gameObject, worldCanvas.gameObject, core.gameObject, switcher.gameObject, player, world, dayNight.gameObject };
            Prefabs.Fill(roots);
            Assets.Fill(roots);
            foreach (var root in roots.Where(r => r != worldCanvas.gameObject).Append(ui.gameObject).Append(look.gameObject).Append(sounds.gameObject))
            {
                w.WireAll(root);
            }

            // The game makes the build preview when building starts; the scene holds none.
            Object.DestroyImmediate(build.currentPreview.gameObject);
            build.currentPreview = null;

            // Views that the tutorial lifts above its dark background are the ones the other views hold.
            var tooltip = inventory.GetComponentInChildren<InventoryTooltipView>(true);
            var tabs = ui.GetComponentInChildren<InventoryCraftTabsView>(true);
            var playerUi = ui.GetComponentInChildren<PlayerUIView>(true);
            Wiring.Set(tutorial, "_health", playerUi.GetComponentInChildren<HealthbarView>(true).transform);
            Wiring.Set(tutorial, "_hungry", playerUi.GetComponentInChildren<HungerbarView>(true).transform);
            Wiring.Set(tutorial, "_inventoryButton", Wiring.Get<Button>(ui, "_inventoryButton"));
            Wiring.Set(tutorial, "_useButton", Wiring.Get<Button>(tooltip, "_useButton").transform);
            Wiring.Set(tutorial, "_equipButton", Wiring.Get<Button>(tooltip, "_equipButton").transform);
            Wiring.Set(tutorial, "_inventoryTab", Wiring.Get<InventoryTabView>(tabs, "_inventoryTabButton").transform);
            Wiring.Set(tutorial, "_craftTab", Wiring.Get<InventoryTabView>(tabs, "_craftTabButton").transform);
            Wiring.Set(tutorial, "_implementsTab", Wiring.Get<InventoryTabView>(craft, "_implementsTab").transform);
            Wiring.Set(tutorial, "_craftButton", Wiring.Get<Button>(craft.GetComponentInChildren<CraftTooltipView>(true), "_craftButton").transform);
            w.WireAll(worldCanvas.gameObject);

            // What the scene holds switched off until the game shows it.
            foreach (var hidden in new Component[] { Wiring.Get<VehiclesPanelView>(ui, "_vehiclesPanelView"), Wiring.Get<Text>(ui, "_loadingText"),
                         Wiring.Get<Text>(worlds, "_loadingText"), Wiring.Get<RectTransform>(playerUi, "_hitEffect"),
                         ui.GetComponentInChildren<SelectConstructionView>(true), playerUi.GetComponentInChildren<OxygenbarView>(true), Wiring.Get<GameObject>(underwater, "_underwaterEffect").transform,
                         tutorial.GetComponentInChildren<GoalPanelView>(true), tutorial.GetComponentInChildren<TaskConditionsPanelView>(true) })
            {
                hidden.gameObject.SetActive(false);
            }

            // The device tabs show only when a device opens them.
            foreach (var tab in new[] { "_smelterTab", "_cauldronTab", "_campfireTab", "_anvilTab", "_workshopTab" })
            {
                // The five device tabs on the craft panel start hidden.
                Wiring.Get<InventoryTabView>(craft, tab).gameObject.SetActive(false);
            }

            // Button captions sit inside their buttons.
            foreach (var (view, button) in new (Component, string)[] { (tooltip, "_equipButton"), (craft.GetComponentInChildren<CraftTooltipView>(true), "_craftButton") })
            {
                Wiring.Get<Text>(view, button + "Text").transform.SetParent(Wiring.Get<Button>(view, button).transform, false);
            }

            // Popups slide between points that stand beside them, not inside them.
            var menuPopups = menuCanvas.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c is CharacterPopupView || c is WorldPopupView).ToList();
            // The three points become siblings of the popup, stacked 600 apart: top at y 600,
            // middle at 0, bottom at -600.
            foreach (var popup in menuPopups.Concat(worldCanvas.GetComponentsInChildren<GameOverPopupView>(true)))
            {
                var y = 0f;
                foreach (var point in new[] { "_topPopupPoint", "_middlePopupPoint", "_bottomPopupPoint" })
                {
                    var t = Wiring.Get<Transform>(popup, point);
                    t.SetParent(popup.transform.parent, false);
                    t.localPosition = new Vector3(0, 600 - y, 0);
                    y += 600;
                }
            }

            // Fields move under their panel, so showing or hiding the create or confirm panel
            // takes them along; only the world popup also moves its progress text and tutorial
            // toggle.
            foreach (var popup in menuPopups)
            {
                var isWorld = popup is WorldPopupView;
                var create = Wiring.Get<GameObject>(popup, isWorld ? "_createWorldPanel" : "_createCharacterPanel").transform;
                var confirm = Wiring.Get<GameObject>(popup, "_confirmPanel").transform;
                var createFields = new[] { "_nameInputField", "_okayButton", "_closeButton" };
                foreach (var field in isWorld ? createFields.Append("_percentCompletedText").Append("_enableTutorialToggle") : createFields)
                {
                    Wiring.Get<Component>(popup, field).transform.SetParent(create, false);
                }

                foreach (var field in new[] { "_confirmText", "_confirmButton", "_cancelButton" })
                {
                    Wiring.Get<Component>(popup, field).transform.SetParent(confirm, false);
                }
            }

            // Session.Percent divides by this width, so a bar must not have zero width; with 200
            // an x offset of -50 reads as 75%.
            foreach (var bar in worldCanvas.GetComponentsInChildren<RectTransform>(true).Where(r => r.name == "ProgressbarRectTransform"))
            {
                bar.sizeDelta = new Vector2(200, 20);
            }

            // Every danger bar on the world canvas gets red as its danger colour and its image's
            // RectTransform.
            worldCanvas.GetComponentsInChildren<Fennolix.Components.DangerBarComponent>(true).ToList()
                .ForEach(d =>
                {
                    Wiring.Set(d, "_dangerColor", Color.red);
                    Wiring.Set(d, "_imageRectTransform", Wiring.Get<Image>(d, "_image").rectTransform);
                });
            // The game-over dark background gets a black Image.
            Wiring.Get<RectTransform>(worldCanvas.GetComponentInChildren<GameOverPanelView>(true), "_darkEffectBackground").gameObject.AddComponent<Image>().color = Color.black;
            SetUpMenu(menuCanvas, worldCanvas, settings, worlds);
            var worldLoading = Wiring.Get<Text>(ui, "_loadingText");
            // The world's loading text gets the same #LOADING key as the worlds screen's.
            Wiring.Set(worldLoading.gameObject.AddComponent<LocalizationView>(), "_localizationPair", new LocalizationView.LocalizationPair { Text = worldLoading, Key = "#LOADING" });
        }

        /// <summary>The settings sliders' ranges, and the menu's labels shown through LocalizationViews.</summary>
        private static void SetUpMenu(Canvas menuCanvas, Canvas worldCanvas, SettingsScreenView settings, WorldsScreenView worlds)
        {
            foreach (var (field, min, max, whole) in new[] { ("_detailDistanceSlider", 10f, 250f, true), ("_cameraDistanceSlider", 100f, 1000f, true), ("_qualitySlider", 0.3f, 2f, false) })
            {
                var slider = Wiring.Get<Slider>(settings, field);
                slider.minValue = min;
                slider.maxValue = max;
                slider.wholeNumbers = whole;
            }

            // Adds a LocalizationView beside the text and points it at that text and key.
            void Localize(Text text, string key) =>
                Wiring.Set(text.gameObject.AddComponent<LocalizationView>(), "_localizationPair", new LocalizationView.LocalizationPair { Text = text, Key = key });
            // Maps an object name to the key its new label gets; several names share a key, such
            // as #SETTINGS for both the settings button and screen.
            var labels = new System.Collections.Generic.Dictionary<string, string>
            {
                ["PlayButton"] = "#PLAY", ["SettingsButton"] = "#SETTINGS", ["BackButton"] = "#BACK", ["CharactersScreen"] = "#CHARACTERS",
                ["WorldsScreen"] = "#WORLDS", ["SettingsScreen"] = "#SETTINGS", ["CreateCharacterButton"] = "#CREATE_CHARACTER",
                ["CreateWorldButton"] = "#CREATE_WORLD", ["CreateCharacterPanel"] = "#ENTER_NAME", ["CreateWorldPanel"] = "#ENTER_NAME",
                ["CloseButton"] = "#CLOSE", ["ConfirmButton"] = "#YES", ["CancelButton"] = "#CANCEL", ["EnableTutorialToggle"] = "#TUTORIAL",
                ["DetailDistanceSlider"] = "#DETAIL_DISTANCE", ["CameraDistanceSlider"] = "#CAMERA_DISTANCE", ["QualitySlider"] = "#QUALITY",
                ["ShadowsToggle"] = "#SHADOWS", ["SoundsToggle"] = "#SOUNDS", ["RemoveButton"] = "#REMOVE",
                ["UseButton"] = "#USE", ["DropButton"] = "#DROP", ["BuildToggleButton"] = "#BUILD", ["SetConstructionButton"] = "#PLACE",
                ["ExitButton"] = "#EXIT", ["ReliveButton"] = "#RELIVE", ["PopupView"] = "#GAME_OVER", ["ResourcesTab"] = "#RESOURCES",
                ["ImplementsTab"] = "#IMPLEMENTS", ["BuildingsTab"] = "#CONSTRUCTIONS", ["SmelterTab"] = "#SMELTER", ["CauldronTab"] = "#CAULDRON",
                ["CampfireTab"] = "#CAMPFIRE", ["AnvilTab"] = "#ANVIL", ["WorkshopTab"] = "#WORKSHOP", ["InventoryTabButton"] = "#INVENTORY",
                ["CraftTabButton"] = "#CRAFT",
            };
            // The two list-item prefabs are searched as well, since the items they are referenced
            // through sit under neither canvas.
            var items = new Component[] { Wiring.Get<CharacterListItemView>(menuCanvas.GetComponentInChildren<CharactersScreenView>(true), "_characterListItemPrefab"),
                Wiring.Get<WorldListItemView>(worlds, "_worldListItemPrefab") };
            // The query is turned into a list before the loop, so the Label objects made inside it
            // are not searched themselves; every transform with a listed name gets its own child
            // Label.
            foreach (var owner in items.Append(menuCanvas).Append(worldCanvas).SelectMany(c => c.GetComponentsInChildren<Transform>(true)).Where(t => labels.ContainsKey(t.name)).ToList())
            {
                Localize(Wiring.Make<Text>("Label", owner, true), labels[owner.name]);
            }

            var characterPopup = menuCanvas.GetComponentInChildren<CharacterPopupView>(true);
            // The character popup's okay button gets a new #OK label, while the world popup's
            // existing okay text is moved inside its button.
            Localize(Wiring.Make<Text>("Label", Wiring.Get<Button>(characterPopup, "_okayButton").transform, true), "#OK");
            var worldPopup = menuCanvas.GetComponentInChildren<WorldPopupView>(true);
            Wiring.Get<Text>(worldPopup, "_okayButtonText").transform.SetParent(Wiring.Get<Button>(worldPopup, "_okayButton").transform, false);
            Localize(Wiring.Get<Text>(worlds, "_loadingText"), "#LOADING");
        }
    }
}
