/*
 * Checks world loading, saving, generation, movement, the day cycle and the sun. The tests start
 * games through Play, drive them with Session.Run commands, and compare scene objects with the
 * data held by WorldSaveRepository and SavingManager. Count<T> is the shared measure: it counts
 * live objects under the root named World that carry a component of type T, and tests match these
 * counts against the sizes of saved lists. Several tests change state directly, such as moving the
 * player, setting the time of day or destroying a view, and then wait so the game can react before
 * asserting.
 */
namespace Tests
{
    using System.Linq;
    using Fennolix.BuildSystem;
    using Fennolix.Environment.Animals;
    using Fennolix.Environment.Common;
    using Fennolix.Environment.DepositData;
    using Fennolix.Environment.FishData;
    using Fennolix.Environment.ForestData;
    using Fennolix.Environment.Monsters;
    using Fennolix.Environment.Player;
    using Fennolix.Environment.WellData;
    using Fennolix.InventorySystem;
    using Fennolix.SavingSystem;
    using Fennolix.SavingSystem.Repositories;
    using Fennolix.Tools;
    using Host;
    using UnityEngine;
    using Xunit;

    public class WorldTests
    {
        private static Transform Player => Session.Find<PlayerView>().transform;

        /// <summary>
        /// Unity's overloaded == treats destroyed objects as null, so !(o == null) drops objects
        /// that are destroyed but still listed. Only objects whose root is named World are counted.
        /// </summary>
        private static int Count<T>() where T : Component =>
            Session.Objects(true).Count(o => o.GetComponent<T>() != null && o.transform.root.name == "World" && !(o == null));

        /// <summary>
        /// For a fresh non-tutorial world, every saved list must match the number of scene objects
        /// of its kind. Settings must reach the camera and terrain, and the new player must stand
        /// at StartPoint on land with full bars.
        /// </summary>
        [Fact]
        public void LoadingPlacesEverySavedObjectAndLandsTheNewPlayerOnLand()
        {
            var session = Play.InWorld();
            var world = WorldSaveRepository.GetCurrentWorld();
            var forests = world.Forests;
            Assert.Equal(forests.Sum(f => f.Trees.Count), Count<TreeView>());
            Assert.Equal(forests.Sum(f => f.Bushes.Count), Count<BushView>());
            Assert.Equal(forests.Sum(f => f.Funguses.Count), Count<FungusView>());
            Assert.Equal(forests.Sum(f => f.Animals.Count), Count<PigView>() + Count<DuckView>());
            Assert.Equal(world.Deposits.Sum(d => d.Clods.Count), Count<ClodView>());
            Assert.Equal(world.Wells.Count, Count<WellView>());
            Assert.Equal(world.Fishes.Count, Count<FishView>());
            Assert.Equal(world.Camps.Sum(c => c.Creatures.Count), Count<MonsterView>());
            // Each camp is expected to show two devices, except a camp with neither cauldron nor
            // anvil, which shows one. Example: 3 camps with one bare gives 3 * 2 - 1 = 5.
            Assert.Equal(world.Camps.Count * 2 - world.Camps.Count(c => c.Cauldron == null && c.Anvil == null),
                Session.Objects(true).Count(o => o.GetComponent<DeviceView>() != null && o.transform.parent?.name == "Camp"));
            Assert.Equal(world.ItemsInWorldHolder.ItemsInWorld.Count, Session.Objects(true).Count(o => o.transform.parent?.name == "ItemsInWorld"));
            Assert.Equal(world.CreatureInWorldHolder.CreaturesInWorld.Count, Count<SnakeView>());

            var settings = SavingManager.Instance.SaveData.Settings;
            Assert.Equal(settings.CameraDistance, Camera.main.farClipPlane);
            Assert.Equal(settings.DetailsDistance, Terrain.activeTerrain.detailObjectDistance);
            var data = Terrain.activeTerrain.terrainData;
            // Spot checks: one height and one splat weight from the saved arrays must equal the
            // terrain data at the same indices.
            Assert.Equal(world.Heights[100, 200], data.GetHeights(0, 0, 513, 513)[100, 200]);
            Assert.Equal(world.Alphamaps[300, 40, 1], data.GetAlphamaps(0, 0, 512, 512)[300, 40, 1]);
            // A new world starts at a time of day between 0.4 and 0.5.
            Assert.InRange(Session.Find<DayNight>().currentTimeOfDay, 0.4f, 0.5f);

            // A new world has no saved player point, so the player is placed within half a unit of
            // StartPoint, on ground above OceanLevel.
            Assert.Equal(Vector3.zero, world.PlayerPoint);
            Assert.True(Vector3.Distance(world.StartPoint, Player.position) < 0.5f);
            Assert.True(Terrain.activeTerrain.SampleHeight(Player.position) > Scenes.OceanLevel);
            Assert.True(Session.Find<PlayerView>().IsHungryMode);
            var screen = session.Run("show");
            Assert.Contains("HealthbarView 100%", screen);
            Assert.Contains("HungerbarView 100%", screen);

            // A loaded fish that rose above the sea swims home, then wanders again instead of circling its home.
            session.Run("goto GoldenFish");
            var fish = Session.Objects().Select(o => o.GetComponent<FishView>()).Where(f => f != null).OrderBy(f => Vector3.Distance(f.transform.position, Player.position)).First();
            var home = fish.Fish.Position;
            // Lifts the nearest fish to height 59 straight over its home position.
            fish.transform.position = new Vector3(home.x, 59, home.z);
            // Samples 20 times, 0.5 s apart (10 s in all), and keeps the largest distance from
            // home. This must exceed 5 units, so the fish moved away again after reaching home.
            Assert.True(Enumerable.Range(0, 20).Max(i => { session.Run("wait 0.5"); return Vector3.Distance(fish.transform.position, home); }) > 5);
        }

        /// <summary>
        /// Changes the world, leaves it so it is saved, then reads the file back. The save must
        /// keep the player point, time, pickups, chopped tree and dropped item. Edits made on the
        /// home screen must then show when the world is reopened.
        /// </summary>
        [Fact]
        public void HomeSavesTheWorldAndLoadingPutsThePlayerBackThere()
        {
            var session = Play.InWorld();
            var world = WorldSaveRepository.GetCurrentWorld();
            var fishes = world.Fishes.Count;
            var funguses = world.Forests.Sum(f => f.Funguses.Count);
            session.Run("goto GoldenFish", "tap GoldenFish", "wait 1.5", "goto WhiteFungus", "tap WhiteFungus", "wait 1.5",
                "goto WoodenLog", "tap WoodenLog", "wait 1.5", "stick 0.5 1 1");
            // Positions of the items still lying in the world after the three pickups; the save is
            // later checked against this list.
            var picked = world.ItemsInWorldHolder.ItemsInWorld.Select(i => i.Position).ToList();
            var tree = Session.Objects().First(o => o.GetComponent<TreeView>() != null).GetComponent<TreeView>();
            // A 1000-point chop must remove the tree, since the save may no longer hold its
            // position.
            tree.Chop(1000);
            var inventory = Session.Objects(true).Select(o => o.GetComponent<InventoryPanelView>()).First(v => v != null);
            // Drops item 3 at the player; the save must hold it within 3 units of the final player
            // point.
            inventory.InstantiateItem(3, Player, null, 0);
            session.Run("wait 3.5");
            var point = Player.position;
            var time = Session.Find<DayNight>().currentTimeOfDay;

            // Leaving shows the loading text first, then the world list half a second later.
            Assert.Contains("LoadingText: Loading", session.Run("click ExitToHomeButton", "show"));
            Assert.Contains("[CreateWorldButton", session.Run("wait 0.5", "show"));
            // Reads the saved world file back, so the saved values are checked rather than the
            // live ones.
            SavingManager.Instance.LoadWorldFile("Isle");
            var saved = SavingManager.Instance.SaveData.CurrentWorld;
            Assert.Equal(point, saved.PlayerPoint);
            // The saved time of day may differ from the recorded one by up to 0.01.
            Assert.Equal(time, saved.CurrentTimeOfDay, 0.01f);
            Assert.Equal(fishes - 1, saved.Fishes.Count);
            Assert.Equal(funguses - 1, saved.Forests.Sum(f => f.Funguses.Count));
            Assert.DoesNotContain(saved.Forests.SelectMany(f => f.Trees), t => t.Position == tree.Tree.Position);
            Assert.Equal(picked.Count - 1, saved.ItemsInWorldHolder.ItemsInWorld.Count(i => picked.Contains(i.Position)));
            Assert.Contains(saved.ItemsInWorldHolder.ItemsInWorld, i => i.ItemId == 3 && Vector3.Distance(i.Position, point) < 3);

            // These edits to settings and repositories are made on the home screen. Opening the
            // world must apply them: camera distance as the far clip plane, health at 60%, gold 37
            // and one raw fish in slot 1.
            SavingManager.Instance.SaveData.Settings.CameraDistance = 250;
            PlayerSaveRepository.SetGold(37);
            PlayerSaveRepository.SetHealthPoints(60);
            InventorySaveRepository.RemoveAll();
            InventorySaveRepository.AddItem(Assets.GetItem(20));
            var screen = session.Run("click Isle/ItemButton", "wait 0.5", "click InventoryButton", "show");
            Assert.Contains("HealthbarView 60%", screen);
            Assert.Contains("[InventorySlot/Button#1: Raw fish x1]", screen);
            Assert.Contains("GoldCountText: 37", screen);
            Assert.True(Vector3.Distance(point, Player.position) < 0.5f);
            Assert.Equal(250, Camera.main.farClipPlane);
            Assert.Equal(saved.Forests.Sum(f => f.Trees.Count), Count<TreeView>());
            Assert.Equal(saved.ItemsInWorldHolder.ItemsInWorld.Count, Session.Objects(true).Count(o => o.transform.parent?.name == "ItemsInWorld"));
        }

        /// <summary>
        /// Checks a generated tutorial world: heights that span sea and land, generator counts
        /// within their bounds, grass only above the sea, landing on the seabed and on land, and
        /// camp devices.
        /// </summary>
        [Fact]
        public void TheIslandHasSeaAndLandAndThingsLandOnTheGround()
        {
            Play.InWorld(tutorial: true);
            // In tutorial worlds hunger mode is off.
            Assert.False(Session.Find<PlayerView>().IsHungryMode);
            var world = WorldSaveRepository.GetCurrentWorld();
            // Saved heights scaled by 600 must fall below 57 and rise above 60 somewhere, so both
            // low and high ground exist.
            var heights = world.Heights.Cast<float>().Select(h => h * 600).ToList();
            Assert.True(heights.Min() < 57 && heights.Max() > 60);
            // Each generated count must lie between its generator's Min and Max constants.
            Assert.InRange(world.Forests.Count, ForestGenerator.MinForestCount, ForestGenerator.MaxForestCount);
            Assert.InRange(world.Deposits.Count, DepositGenerator.MinDepositCount, DepositGenerator.MaxDepositCount);
            Assert.InRange(world.Wells.Count, WellGenerator.MinWellCount, WellGenerator.MaxWellCount);
            Assert.InRange(world.Fishes.Count, FishPlaceGenerator.MinFishCount, FishPlaceGenerator.MaxFishCount);
            Assert.InRange(world.Camps.Count, CampGenerator.MinCampCount, CampGenerator.MaxCampCount);
            Assert.InRange(world.CreatureInWorldHolder.CreaturesInWorld.Count, CreaturesGenerator.MinCreaturesCount, CreaturesGenerator.MaxCreaturesCount);
            Assert.InRange(world.ItemsInWorldHolder.ItemsInWorld.Count, ItemInWorldGenerator.MinItemInWorldCount, ItemInWorldGenerator.MaxItemInWorldCount);

            var data = Terrain.activeTerrain.terrainData;
            var grass = data.GetDetailLayer(0, 0, data.detailWidth, data.detailHeight, 0);
            for (var row = 0; row < data.detailHeight; row++)
            {
                for (var column = 0; column < data.detailWidth; column++)
                {
                    // Each detail cell sits on every second height sample. For example, the cell
                    // at row 3, column 4 checks GetHeight(9, 7). It must hold grass density 1
                    // above OceanLevel and 0 below it.
                    Assert.Equal(data.GetHeight(column * 2 + 1, row * 2 + 1) < Scenes.OceanLevel ? 0 : 1, grass[row, column]);
                }
            }

            // Landing at (1150, 0, 1150) must reach the seabed here: more than 1 unit below
            // OceanLevel and within 0.5 of the terrain surface.
            var seabed = ObjectLander.LandObject(new Vector3(1150, 0, 1150), 0).Position;
            Assert.True(seabed.y < Scenes.OceanLevel - 1);
            Assert.Equal(Terrain.activeTerrain.SampleHeight(seabed), seabed.y, 0.5f);
            // Placed over that same sea spot, LandPosition must move the player onto land, at
            // exactly world.StartPoint.
            Player.position = new Vector3(1150, 100, 1150);
            Session.Find<PlayerView>().LandPosition(world.Size);
            Assert.True(Terrain.activeTerrain.SampleHeight(Player.position) > Scenes.OceanLevel);
            Assert.Equal(Player.position, world.StartPoint);

            // Among 40 generated camps at least one must have an anvil, and any cauldron present
            // must be of type Cauldron.
            var camps = Enumerable.Range(0, 40).Select(i => CampGenerator.Generate(world.Size)).ToList();
            Assert.Contains(camps, c => c.Anvil?.DeviceType == Fennolix.Environment.CampData.CampDevice.CampDeviceType.Anvil);
            Assert.DoesNotContain(camps, c => c.Cauldron != null && c.Cauldron.DeviceType != Fennolix.Environment.CampData.CampDevice.CampDeviceType.Cauldron);
        }

        [Fact]
        public void TheStickWalksAndDraggingTurnsThePlayer()
        {
            var session = Play.InWorld();
            var start = Player.position;
            // One second of stick forward must move 5 to 6.5 units along z. One second to the
            // right must move 4 to 5.5 along x, and one second of sprinting forward 8.5 to 10.5
            // along z.
            session.Run("stick 0 1 1");
            var walked = Player.position - start;
            Assert.InRange(walked.z, 5f, 6.5f);
            start = Player.position;
            session.Run("stick 1 0 1");
            Assert.InRange((Player.position - start).x, 4f, 5.5f);
            start = Player.position;
            session.Run("stick 0 1 1 Sprint");
            Assert.InRange((Player.position - start).z, 8.5f, 10.5f);
            var ground = Player.position.y;
            // A 0.2 s jump must lift the player more than 1 unit, and after 1.5 s the player must
            // be back between 1 below and 0.2 above the starting ground height.
            session.Run("hold Jump 0.2");
            Assert.True(Player.position.y > ground + 1f);
            session.Run("wait 1.5");
            Assert.InRange(Player.position.y, ground - 1f, ground + 0.2f);
            // Off a ledge without a jump: Jump does nothing while falling.
            Player.position += Vector3.up * 6;
            session.Run("wait 0.1");
            var falling = Player.position.y;
            session.Run("hold Jump 0.2");
            Assert.True(Player.position.y < falling);
            session.Run("wait 1.5");

            // A 100-pixel horizontal drag must turn the player 20 to 45 degrees. Large vertical
            // drags must stop the pitch at 65 and at 300 (that is, -60), and the camera must copy
            // the player's rotation.
            session.Run("drag 100 0", "wait 0.5");
            Assert.InRange(Player.eulerAngles.y, 20f, 45f);
            session.Run("drag 0 -1000", "wait 0.5");
            Assert.Equal(65f, Player.eulerAngles.x, 1f);
            session.Run("drag 0 1000", "drag 0 1000", "wait 0.5");
            Assert.Equal(300f, Player.eulerAngles.x, 1f);
            Assert.Equal(Player.rotation, Camera.main.transform.rotation);

            // A second finger drags the look area while the first holds the stick, then the first lifts.
            var rotator = Session.Find<CameraMoveRotator>();
            // Simulates finger 0 on the stick near the corner and finger 1 in the right half,
            // where the drag begins. Then only finger 1 remains, moved 50 pixels right. DeltaAngle
            // handles wraparound (355 to 5 is 10), and the turn must be 5 to 20.5 degrees, so the
            // rotator follows finger 1 after finger 0 lifts.
            var (yaw, look) = (Player.eulerAngles.y, new Vector2(Screen.width * 0.75f, Screen.height * 0.5f));
            Touch Finger(int id, Vector2 at) => new Touch { fingerId = id, position = at, phase = TouchPhase.Moved };
            UnityEngine.EventSystems.PointerEventData Pointer(Vector2 at) => new(UnityEngine.EventSystems.EventSystem.current) { pointerId = 1, position = at };
            Input.SetTouches(new[] { Finger(0, Vector2.one * 100), Finger(1, look) });
            rotator.OnBeginDrag(Pointer(look));
            Input.SetTouches(new[] { Finger(1, look + Vector2.right * 50) });
            rotator.OnDrag(Pointer(look + Vector2.right * 50));
            rotator.OnEndDrag(Pointer(look + Vector2.right * 50));
            Input.SetTouches(new Touch[0]);
            session.Run("wait 0.5");
            Assert.InRange(Mathf.DeltaAngle(yaw, Player.eulerAngles.y), 5f, 20.5f);
        }

        /// <summary>
        /// Rolls a world into its second day. Wells must refill, fish, camps and forest objects
        /// must grow, and new objects must be linked to their holders. The grown state and day
        /// number must also survive a restart.
        /// </summary>
        [Fact]
        public void ANewDayRefillsWellsGrowsTheWorldAndCountsTheDay()
        {
            var session = Play.InWorld();
            var world = WorldSaveRepository.GetCurrentWorld();
            // Drinking 100 from every well drains it, so the refill is visible.
            world.Wells.ForEach(w => w.Drink(100));
            int Forests() => Count<TreeView>() + Count<BushView>() + Count<FungusView>() + Count<PigView>() + Count<DuckView>();
            int Camps() => Session.Objects().Count(o => o.name == "Camp");
            var (forests, fishes, camps) = (Forests(), Count<FishView>(), Camps());
            // Setting the time to 0.99 and waiting half a second rolls into the next day.
            Session.Find<DayNight>().currentTimeOfDay = 0.99f;
            session.Run("wait 0.5");
            Assert.All(world.Wells, w => Assert.Equal(100, w.WaterLevel));
            Assert.True(Forests() > forests);
            // A new day adds exactly 5 fish and 1 camp, and at least one forest object.
            Assert.Equal(fishes + 5, Count<FishView>());
            Assert.Equal(camps + 1, Camps());
            var grown = (Forests(), Camps());
            Assert.Equal(2, world.Day);
            // Every tree, bush, pig and duck under World, new ones included, must have a
            // CurrentWorldHolder.
            Assert.DoesNotContain(Session.Objects(true).Where(o => o.transform.root.name == "World"), o => o.GetComponent<TreeView>() is { CurrentWorldHolder: null }
                || o.GetComponent<BushView>() is { CurrentWorldHolder: null } || o.GetComponent<PigView>() is { CurrentWorldHolder: null } || o.GetComponent<DuckView>() is { CurrentWorldHolder: null });
            var caught = world.Fishes[^1];
            // Destroying the view of the last fish must remove that fish from the saved list.
            Object.Destroy(Session.Objects().First(o => o.GetComponent<FishView>()?.Fish == caught));
            session.Run("wait 0.1");
            Assert.DoesNotContain(caught, world.Fishes);

            // Escape, then a restart that keeps the saved files. The home screen must show day 2,
            // and reopening the world must restore the grown counts.
            session.Run("key Escape", "wait 0.5");
            var restarted = Play.Start(fresh: false);
            Assert.Contains("DayNumberText: 2", restarted.Run("click PlayButton", "click Bob/ItemButton", "wait 0.5", "show"));
            restarted.Run("click Isle/ItemButton", "wait 2");
            Assert.Equal(grown, (Forests(), Camps()));
        }

        [Fact]
        public void TheSunTurnsAndDimsWithTheTimeButNeverBelowFourTenths()
        {
            Play.Start();
            var day = Session.Find<DayNight>();
            day.enabled = true;
            // Each pair is a time and its expected sun intensity: 0.5 gives 1, 0.24 and 0.74 give
            // 0.5, and 0.1 and 0.9 stay at the 0.4 floor. The sun's x angle is time * 360 - 90, so
            // 0.24 gives -3.6 and 0.5 gives 90.
            foreach (var (time, intensity) in new[] { (0.5f, 1f), (0.24f, 0.5f), (0.74f, 0.5f), (0.1f, 0.4f), (0.9f, 0.4f) })
            {
                day.currentTimeOfDay = time;
                // One engine step applies the new time before the sun is read.
                Engine.Step();
                Assert.Equal(intensity, day.sun.intensity, 3);
                // The red channel of the skybox tint follows the same intensity.
                Assert.Equal(intensity, RenderSettings.skybox.GetColor("_Tint").r, 3);
                Assert.Equal(Quaternion.Euler(time * 360f - 90, 170, 0), day.sun.transform.localRotation);
            }
        }
    }
}
