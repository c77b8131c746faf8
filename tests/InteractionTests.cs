/*
 * Plays the game through a Session that runs text commands such as goto, tap, click, press and
 * wait, then checks the world, the save repositories and private view fields read by name with
 * Wiring.Get. The helpers find the player, the nearest component of a type and an inventory cell
 * by item id, give items and spawn build prefabs. Armed chains Play.InWorld, Give and the equip
 * clicks, so a test starts with a tool in the right hand. The repositories are called through
 * their class names and act on the current save, so the last three tests call Play.Start and
 * install a new Character or World first. Views captured before a command are later compared with
 * null to show that the command destroyed them.
 */
namespace Tests
{
    using System.Linq;
    using Fennolix.Core;
    using Fennolix.CoreUI;
    using Fennolix.CraftSystem;
    using Fennolix.Environment.Animals;
    using Fennolix.Environment.Common;
    using Fennolix.Environment.DepositData;
    using Fennolix.Environment.ForestData;
    using Fennolix.Environment.Monsters;
    using Fennolix.Environment.Player;
    using Fennolix.Environment.WellData;
    using Fennolix.InventorySystem;
    using Fennolix.SavingSystem;
    using Fennolix.SavingSystem.Repositories;
    using Host;
    using UnityEngine;
    using UnityEngine.UI;
    using Xunit;

    public class InteractionTests
    {
        /// <summary>
        /// Looked up anew on every access, so it always reads the current player view; tests also
        /// move the player by writing its position.
        /// </summary>
        private static Transform Me => Session.Find<PlayerView>().transform;

        /// <summary>
        /// First cell holding that item id, or null when none does, which tests use to show an item
        /// was refused or used up; with several unstacked cells of one id, only the first is read.
        /// </summary>
        private static InventoryCell Cell(int id) => InventorySaveRepository.GetAll().FirstOrDefault(c => c.ItemId == id);

        private static float Distance(Component c) => Vector3.Distance(c.transform.position, Me.position);

        /// <summary>
        /// Keeps every session object that has a T passing the optional filter, sorts them by
        /// distance to the player and takes the closest; First throws when nothing matches, so a
        /// world without such an object fails the test at once.
        /// </summary>
        private static T Nearest<T>(System.Func<T, bool> where = null) where T : Component =>
            Session.Objects().Select(o => o.GetComponent<T>()).Where(c => c != null && (where == null || where(c))).OrderBy(Distance).First();

        /// <summary>
        /// Adds each id separately through the repository, so duplicates stack or take their own
        /// cells by its rules, then refreshes the inventory view once so the slots exist before any
        /// click.
        /// </summary>
        private static void Give(params int[] ids)
        {
            foreach (var id in ids)
            {
                InventorySaveRepository.AddItem(Assets.GetItem(id));
            }

            Session.Find<CoreGameView>().UpdateInventory();
        }

        /// <summary>A new world with the tool given and equipped from the inventory as a player does.</summary>
        private static Session Armed(int tool)
        {
            var session = Play.InWorld();
            Give(tool);
            // Open the inventory, select slot 1, equip, close; this relies on the tool landing in
            // slot 1, and closing resumes the time that an open inventory pauses.
            session.Run("click InventoryButton", "click InventorySlot/Button#1", "click EquipButton", "click InventoryButton");
            return session;
        }

        /// <summary>
        /// Spawns a build prefab directly, without the hammer's build flow, ahead units along the
        /// player's facing; a negative value puts it behind. First throws if no build object has
        /// that item id.
        /// </summary>
        private static GameObject Place(int deviceId, float ahead)
        {
            var at = Me.position + Me.forward * ahead;
            // Drop the spot onto the terrain so the device stands on the ground instead of at the
            // player's height.
            at.y = Terrain.activeTerrain.SampleHeight(at);
            var device = Object.Instantiate(Assets.Builds.BuildObjects.First(b => b.ItemId == deviceId).buildPrefab, at, Quaternion.identity);
            device.transform.parent = GameObject.Find("CurrentWorld").transform;
            return device;
        }

        [Fact]
        public void PickingUpTakesItemsBerriesFungusAndFish()
        {
            var session = Play.InWorld();
            // Captured before the tap so the later null check can show the picked-up log was
            // destroyed.
            var log = Nearest<ItemObjectView>(i => i.ItemId == 0);
            session.Run("goto WoodenLog", "tap WoodenLog", "wait 1");
            Assert.True(log == null);
            Assert.Equal(1, Cell(0).Count);

            var bush = Nearest<BushView>(b => b.Bush.HasBerries);
            // Puts the player right above the berry bush found by Nearest, so the goto and tap by
            // name reach that bush rather than another one.
            Me.position = bush.transform.position + Vector3.up * 3;
            session.Run("goto Bush", "tap Bush", "wait 1");
            Assert.False(bush.Bush.HasBerries || bush.Berries.activeSelf);

            var fungus = Nearest<FungusView>();
            session.Run("goto WhiteFungus", "tap WhiteFungus", "wait 1", "goto GoldenFish", "tap GoldenFish", "wait 1");
            Assert.DoesNotContain(fungus.Fungus, fungus.Forest.Funguses);
            // One cell per kind picked up, in the order taken.
            Assert.Equal(new[] { 0, 2, 1, 20 }, InventorySaveRepository.GetAll().Select(c => c.ItemId));

            // Four cells plus twelve of item 5, which takes a cell per item, make 16, a full
            // inventory, so the next pickups are tried against it.
            Give(Enumerable.Repeat(5, 12).ToArray());
            session.Run("goto WoodenLog", "tap WoodenLog", "wait 1", "goto GoldenFish", "tap GoldenFish", "wait 1", "goto Stone", "tap Stone");
            // With the inventory full, only the log, already held and stackable, is taken: its
            // count rises to 2, the fish stays at 1 and the stone gets no cell.
            Assert.Equal(2, Cell(0).Count);
            Assert.Equal(1, Cell(20).Count);
            Assert.Null(Cell(3));
            // Reads the private button field by name and expects it to be scaled up after the
            // refused pickups.
            Assert.True(Wiring.Get<Button>(Session.Find<PlayerWorldUIView>(), "_inventoryButton").transform.localScale.x > 1.05f);
        }

        [Fact]
        public void AnAxeFellsTreesAndBushesIntoDrops()
        {
            var session = Armed(5);
            var tree = Nearest<TreeView>(t => t.name == "Pine(Clone)");
            var (record, forest, hp) = (tree.Tree, tree.Forest, tree.Tree.HP);
            session.Run("goto Pine", "tap Pine", "tap Pine");
            // Two back-to-back taps count as one swing: the tree loses 20 HP and the tool 3
            // durability, 60 down to 57; the loop below spaces its taps 0.6 s apart.
            Assert.Equal(hp - 20, record.HP);
            Assert.Equal(57, Cell(5).Durability);
            while (!tree.IsChopped)
            {
                session.Run("wait 0.6", "tap Pine");
            }

            // Three seconds after felling, the tree's view is gone and its record has left the
            // forest's list.
            session.Run("wait 3");
            Assert.True(tree == null);
            Assert.DoesNotContain(record, forest.Trees);
            // Only logs under the spawned tree content are counted, so logs elsewhere in the world
            // are left out.
            var logs = Session.Objects().Where(o => o.name == "WoodenLog" && o.transform.parent.name == "TreeContent(Clone)").ToList();
            // Logs follow the record's size: Size / 15 in whole numbers, kept within 1 to 5, so a
            // size of 54 gives 3.
            Assert.Equal(Mathf.Clamp(record.Size / 15, 1, 5), logs.Count);

            var bush = Nearest<BushView>();
            // A bush with berries is tapped once first to pick them; otherwise wait 0 does
            // nothing. Durability is read after that, before chopping starts.
            session.Run("goto Bush", bush.Bush.HasBerries ? "tap Bush" : "wait 0", "wait 1");
            var durability = Cell(5).Durability;
            while (!bush.IsChopped)
            {
                session.Run("tap Bush", "wait 0.6");
            }

            session.Run("wait 3", "goto WoodenStick", "tap WoodenStick", "wait 1");
            // Chopping the bush leaves the tool's durability unchanged, and the one item 4 it
            // drops is picked up here.
            Assert.Equal(durability, Cell(5).Durability);
            Assert.DoesNotContain(bush.Bush, bush.Forest.Bushes);
            Assert.Equal(1, Cell(4).Count);
        }

        [Fact]
        public void APickaxeMinesClodsUntilItBreaks()
        {
            var session = Armed(30);
            var clod = Nearest<ClodView>(c => c.name == "ClodRock1(Clone)");
            var (record, deposit) = (clod.Clod, clod.Deposit);
            session.Run("goto ClodRock1");
            // Taps 0.6 s apart until the clod's view is destroyed.
            while (clod != null)
            {
                session.Run("tap ClodRock1", "wait 0.6");
            }

            // The active children of the clod content view are the drop that is shown.
            var content = Session.Find<ClodContentView>().transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
            // Stones are Size / 15 in whole numbers, at least 1: a size of 44 gives 2.
            Assert.Equal(System.Math.Max(record.Size / 15, 1), content.Count(t => t.name == "Stone"));
            Assert.DoesNotContain(record, deposit.Clods);
            // Each hit costs 3 of the 60 durability, times (Size + 19) / 20: a size of 45 gives 64
            // / 20 = 3 hits, leaving 51.
            Assert.Equal(60 - 3 * ((record.Size + 19) / 20), Cell(30).Durability);

            // Three durability is one hit's worth, so the next hit wears the pickaxe out: its cell
            // goes, the right hand empties and no model is left on the hand's implement point.
            Cell(30).Durability = 3;
            session.Run("goto ClodRock2", "tap ClodRock2", "wait 0.6");
            Assert.Null(Cell(30));
            Assert.Null(EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand));
            Assert.Empty(Wiring.Get<Transform>(Session.Find<HandView>(), "_implementPoint").Cast<Transform>());
        }

        [Fact]
        public void CreaturesWakeNearAndPigsChaseWhileDucksFlee()
        {
            var session = Armed(32);
            var pig = Nearest<PigView>();
            var movement = pig.GetComponent<AnimalMovementView>();
            // The pig's movement stays off until the player comes near and strikes it.
            Assert.False(movement.enabled);
            session.Run("goto Pig", "tap Pig");
            Assert.True(movement.enabled);
            // After one hit the test expects 35 HP, the red hit colour on the pig's material and
            // 42 durability left on the tool.
            Assert.Equal(35, pig.HP);
            Assert.Equal(Color.red, pig.GetComponent<SkinnedMeshRenderer>().material.color);
            Assert.Equal(42, Cell(32).Durability);
            session.Run("wait 2");
            // Two seconds later the pig has hurt the player; this health is the baseline for the
            // check after leaving.
            var health = PlayerSaveRepository.GetHealthPoints();
            Assert.True(health <= 80);

            var duck = Nearest<DuckView>();
            session.Run("goto Duck", "tap Duck");
            // Distance right after the hit; a second later the duck should be more than one unit
            // further away.
            var near = Distance(duck);
            session.Run("wait 1");
            Assert.True(Distance(duck) > near + 1);

            // Going to the fish leaves the pig over 60 units behind: its movement switches off and
            // the player's health no longer falls.
            session.Run("goto GoldenFish", "wait 2");
            Assert.True(Distance(pig) > 60);
            Assert.False(movement.enabled);
            Assert.True(PlayerSaveRepository.GetHealthPoints() >= health);
        }

        [Fact]
        public void AKilledMonsterLeavesGoldSacksThatPay()
        {
            var session = Armed(32);
            var zombie = Nearest<MonsterView>(m => m.name == "Zombie(Clone)");
            var (record, camp) = (zombie.CreatureInWorld, zombie.Camp);
            while (!zombie.IsDead)
            {
                // Each round walks to the zombie again before tapping, 0.8 s apart, until it is
                // dead.
                session.Run("goto Zombie", "tap Zombie", "wait 0.8");
            }

            // The zombie hit back during the fight; its record leaves the camp as soon as it dies,
            // while its view is destroyed only a second later.
            Assert.True(PlayerSaveRepository.GetHealthPoints() < 100);
            Assert.DoesNotContain(record, camp.Creatures);
            session.Run("wait 1");
            Assert.True(zombie == null);
            // The sack is a device; picking it up pays 3 to 9 gold and removes it.
            var sack = Nearest<Fennolix.BuildSystem.DeviceView>(d => d.name == "SmallGoldSack");
            session.Run("goto SmallGoldSack", "tap SmallGoldSack", "wait 1");
            Assert.InRange(PlayerSaveRepository.GetGold(), 3, 9);
            Assert.True(sack == null);
        }

        [Fact]
        public void WellsFeedDevicesOpenTheirCraftTabAndTheHoverboardRides()
        {
            var session = Play.InWorld();
            var craft = Session.Find<PlayerWorldUIView>().GetComponentInChildren<CraftPanelView>(true);
            // Each pair is a device item id and the private craft-panel field of the tab that
            // tapping that device should open.
            foreach (var (id, tab) in new[] { (50, "_campfireTab"), (51, "_workshopTab"), (52, "_smelterTab"), (53, "_anvilTab") })
            {
                var device = Place(id, 4);
                // Goto and tap use the object name without the (Clone) suffix.
                session.Run($"goto {device.name.Replace("(Clone)", string.Empty)}", $"tap {device.name.Replace("(Clone)", string.Empty)}");
                Assert.True(craft.gameObject.activeInHierarchy && Wiring.Get<InventoryTabView>(craft, tab).IsActive, tab);
                // The inventory button closes the panel, and the device is destroyed so each pass
                // has only its own device in front of the player.
                session.Run("click InventoryButton");
                Object.Destroy(device);
            }

            // A negative distance puts the hoverboard 6 units behind the player.
            var board = Place(55, -6).transform;
            session.Run("goto Hoverboard", "tap Hoverboard");
            // Mounting hides the joystick.
            Assert.Null(Session.Find<Joystick>());
            var start = Me.position;
            session.Run("press ForwardButton", "wait 1", "release ForwardButton", "press LeftButton", "wait 1", "release LeftButton");
            // One second forward and one turning left cover 25 to 35 units; the player stays at or
            // above height 61 and the board floats at most half a unit over the terrain.
            Assert.InRange(Vector3.Distance(start, Me.position), 25, 35);
            Assert.True(Me.position.y >= 61);
            Assert.InRange(board.position.y - Terrain.activeTerrain.SampleHeight(board.position), 0, 0.5f);
            // Leaving restores the joystick, unparents the player from the board and hides the
            // vehicles panel.
            session.Run("click ExitButton");
            Assert.NotNull(Session.Find<Joystick>());
            Assert.Null(Me.parent);
            Assert.DoesNotContain("VehiclesPanel", session.Run("show"));

            // Hunger starts at 50 so each feed can be measured against it.
            PlayerSaveRepository.SetHungryPoints(50);
            var well = Nearest<WellView>();
            session.Run("goto Well");
            // Each pair is the expected water level after a tap and the hunger gained: 65, 30 and
            // 0 are 35 apart, with the last held at zero, and an empty well feeds nothing.
            foreach (var (water, fed) in new[] { (65, 10), (30, 10), (0, 10), (0, 0) })
            {
                var hunger = PlayerSaveRepository.GetHungryPoints();
                session.Run("tap Well");
                Assert.Equal((water, hunger + fed), (well.Well.WaterLevel, PlayerSaveRepository.GetHungryPoints()));
                session.Run("wait 1");
            }
        }

        [Fact]
        public void AFullInventoryTakesOnlyAStackableAlreadyHeld()
        {
            Play.Start();
            // Play.Start loads no world; a new Character gives the repositories a fresh save to
            // act on.
            SavingManager.Instance.SaveData.CurrentCharacter = new Character();
            var (log, stone, axe) = (Assets.GetItem(0), Assets.GetItem(3), Assets.GetItem(5));
            InventorySaveRepository.AddItem(log);
            // A stackable joins its cell whatever code and number come with it: one cell, count 2,
            // durability -1.
            InventorySaveRepository.AddItem(log, "ignored", 7);
            Assert.Equal((1, 2, -1), (InventorySaveRepository.GetAll().Count, Cell(0).Count, Cell(0).Durability));
            // Fifteen axes each take a cell with its own code; with the log's cell that makes the
            // 16 of a full inventory.
            for (var i = 0; i < 15; i++)
            {
                InventorySaveRepository.AddItem(axe);
            }

            Assert.Equal(15, InventorySaveRepository.GetAll().Where(c => c.ItemId == 5).Select(c => c.UniqueCode).Distinct().Count());
            Assert.True(InventorySaveRepository.IsFull());
            // When full, only a stackable already held can be taken: the log yes, the stone not
            // held and the unstacking axe no.
            Assert.True(InventorySaveRepository.IsCanBeTaked(log));
            Assert.False(InventorySaveRepository.IsCanBeTaked(stone));
            Assert.False(InventorySaveRepository.IsCanBeTaked(axe));
            // Each RemoveItem takes one from the stack, and the cell goes when the count reaches
            // zero, freeing a slot.
            InventorySaveRepository.RemoveItem(0);
            InventorySaveRepository.RemoveItem(0);
            Assert.Null(Cell(0));
            Assert.False(InventorySaveRepository.IsFull());
        }

        [Fact]
        public void DurabilityStopsAtZeroAndEveryWornOutSwingReportsTheBreak()
        {
            Play.Start();
            SavingManager.Instance.SaveData.CurrentCharacter = new Character();
            var axe = Assets.GetItem(5);
            InventorySaveRepository.AddItem(axe);
            var code = Cell(5).UniqueCode;
            var broken = new System.Collections.Generic.List<(int, string)>();
            System.Action<int, string> report = (id, unique) => broken.Add((id, unique));
            // The event is static, so the finally block unsubscribes even when an assert fails,
            // keeping this handler from collecting reports in later tests.
            InventorySaveRepository.OnDurabilityEmpty += report;
            try
            {
                // 60 less 58 leaves 2, with no report.
                InventorySaveRepository.DecreaseDurability(axe, code, 58);
                Assert.Equal(2, Cell(5).Durability);
                Assert.Empty(broken);
                // A code that no cell holds reports nothing; then 3 from 2 stops at zero with a
                // report, and a swing at zero reports again with the same code.
                InventorySaveRepository.DecreaseDurability(axe, "another", 3);
                InventorySaveRepository.DecreaseDurability(axe, code, 3);
                InventorySaveRepository.DecreaseDurability(axe, code, 3);
            }
            finally
            {
                InventorySaveRepository.OnDurabilityEmpty -= report;
            }

            Assert.Equal(0, Cell(5).Durability);
            Assert.Equal(new[] { (5, code), (5, code) }, broken);
        }

        [Fact]
        public void FelledTreesAndBrokenClodsDropBySize()
        {
            Play.Start();
            SavingManager.Instance.SaveData.CurrentWorld = new World();
            // The prefab is reached through private fields of the pine view on the forest loader,
            // which is found even while inactive.
            var tree = Wiring.Get<TreeContentView>(Wiring.Get<TreeView>(Object.FindObjectOfType<ForestWorldLoader>(true), "_pine"), "_treeContentPrefab");
            // Each row is size, minimum, maximum and expected logs, the logs being Size / 15 in
            // whole numbers kept within the bounds: 10 gives 0 raised to 1, 54 gives 3, 100 gives
            // 6 cut to 5 or to 2, and 40 gives 2 raised to 3.
            foreach (var (size, min, max, logs) in new[] { (10, 1, 5, 1), (54, 1, 5, 3), (100, 1, 5, 5), (100, 1, 2, 2), (40, 3, 5, 3) })
            {
                var content = Object.Instantiate(tree);
                content.ShowDrop(size, min, max);
                Assert.Equal(logs, content.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.name == "WoodenLog"));
            }

            var clod = Wiring.Get<ClodContentView>(Wiring.Get<ClodView>(Object.FindObjectOfType<DepositWorldLoader>(true), "_clodRockVisualType1"), "_clodContentPrefab");
            // Stones follow the same rule with bounds 1 and 5: 10 gives 1, 44 gives 2 and 100
            // gives 5.
            foreach (var (size, stones) in new[] { (10, 1), (44, 2), (100, 5) })
            {
                var content = Object.Instantiate(clod);
                content.ShowDrop(size);
                var shown = content.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
                Assert.Equal(stones, shown.Count(t => t.name == "Stone"));
                // Every other kind of shown drop appears at least once and at most as often as the
                // stones, capped at 3.
                Assert.All(shown.GroupBy(t => t.name), g => Assert.InRange(g.Count(), 1, g.Key == "Stone" ? 5 : System.Math.Min(stones, 3)));
            }
        }
    }
}
