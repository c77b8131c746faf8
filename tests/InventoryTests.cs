/*
 * Checks the inventory, crafting and building screens by running text commands through a Session
 * and reading the text that show returns, and checks the inventory, equipment and construction
 * repositories directly. Give adds items and refreshes the inventory view so the slots exist
 * before any click, and Records reads the current world's constructions anew on every access.
 * Screen tests start from Play.InWorld, while repository tests call Play.Start and install a new
 * Character, because the repositories are called through their class names and act on
 * SavingManager's current save. Expected slot texts show the name, a stack count or
 * current/maximum durability, and equipped or selected marks.
 */
namespace Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Fennolix.BuildSystem;
    using Fennolix.Core;
    using Fennolix.Environment.Common;
    using Fennolix.Environment.Player;
    using Fennolix.SavingSystem;
    using Fennolix.SavingSystem.Repositories;
    using GoogleMobileAds.Api;
    using Host;
    using UnityEngine;
    using Xunit;
    using Hand = Fennolix.SavingSystem.EquipmentCell.EquipmentCellType;

    public class InventoryTests
    {
        private static void Give(params int[] ids)
        {
            foreach (var id in ids)
            {
                InventorySaveRepository.AddItem(Assets.GetItem(id));
            }

            Session.Find<CoreGameView>().UpdateInventory();
        }

        /// <summary>
        /// Read anew each time, so after a reload it follows the current world.
        /// </summary>
        private static List<ConstructionInWorld> Records => WorldSaveRepository.GetCurrentWorld().ConstructionsInWorldHolder.Constructions;

        [Fact]
        public void InventoryShowsSlotsAndUsesEquipsAndDropsItems()
        {
            var session = Play.InWorld();
            // Two logs stack in slot 1 while the two hammers take slots 3 and 4; the empty slot 16
            // shows there are 16 slots.
            Give(0, 0, 23, 23, 31, 31);
            // Health 98 and hunger 50 leave room to see the meat's effect: health reaches 100 and
            // hunger 80.
            PlayerSaveRepository.SetHealthPoints(98);
            PlayerSaveRepository.SetHungryPoints(50);
            var screen = session.Run("click InventoryButton", "show");
            // An open inventory pauses the game by setting the time scale to 0.
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("[InventorySlot/Button#1: Wooden log x2]", screen);
            Assert.Contains("[InventorySlot/Button#3: Hammer 60/60]", screen);
            Assert.Contains("[InventorySlot/Button#16: empty]", screen);

            // Food offers Use and Drop but no Equip.
            screen = session.Run("click InventorySlot/Button#2", "show");
            Assert.Contains("ItemName: Cooked meat", screen);
            Assert.Contains("[UseButton", screen);
            Assert.Contains("[DropButton", screen);
            Assert.DoesNotContain("[EquipButton", screen);
            screen = session.Run("click UseButton", "show");
            Assert.Equal(100, PlayerSaveRepository.GetHealthPoints());
            Assert.Equal(80, PlayerSaveRepository.GetHungryPoints());
            // Using one meat leaves the stack at x1 and keeps it selected.
            Assert.Contains("[InventorySlot/Button#2: Cooked meat x1 selected]", screen);

            // Equipping the hammer puts its model under the hand and shows the build toggle.
            screen = session.Run("click InventorySlot/Button#3", "click EquipButton", "show");
            Assert.Contains("[InventorySlot/Button#3: Hammer 60/60 equipped selected]", screen);
            Assert.Contains("[EquipButton: Unequip]", screen);
            Assert.Contains("[BuildToggleButton", screen);
            var hand = Session.Find<HandView>().transform;
            Assert.Contains(Session.Objects(), o => o.name == "Hammer(Clone)" && o.transform.IsChildOf(hand));
            // Dropping the second hammer leaves the equipped one as it was; with nothing selected,
            // no Drop button is shown.
            screen = session.Run("click InventorySlot/Button#4", "click DropButton", "show");
            Assert.Contains("[InventorySlot/Button#3: Hammer 60/60 equipped]", screen);
            Assert.Contains("[BuildToggleButton", screen);
            Assert.DoesNotContain("[DropButton", screen);
            // Clicking Equip on the equipped hammer unequips it: the build toggle goes and the
            // right hand is empty.
            screen = session.Run("click InventorySlot/Button#3", "click EquipButton", "show");
            Assert.Contains("[InventorySlot/Button#3: Hammer 60/60 selected]", screen);
            Assert.DoesNotContain("BuildToggleButton", screen);
            Assert.Null(EquipmentSaveRepository.GetEquippedCell(Hand.RightHand));

            // Dropping one log leaves x1 in the stack, still selected.
            screen = session.Run("click InventorySlot/Button#1", "click DropButton", "show");
            Assert.Contains("[InventorySlot/Button#1: Wooden log x1 selected]", screen);
            screen = session.Run("click InventoryButton", "show");
            Assert.Equal(1, Time.timeScale);
            Assert.DoesNotContain("InventorySlot", screen);

            // Opening 1 was above; the 20th asks for an advert. In the tutorial time runs on.
            for (var i = 2; i < 20; i++)
            {
                // Each round opens and closes once, so the openings reach 19 by the end of the
                // loop.
                session.Run("click InventoryButton", "click InventoryButton");
            }

            Assert.Equal(0, InterstitialAd.ShowCount);
            QuestsSaveRepository.EnableTutorial();
            session.Run("click InventoryButton");
            Assert.Equal(1, InterstitialAd.ShowCount);
            Assert.Equal(1, Time.timeScale);
            QuestsSaveRepository.DisableTutorial();

            // Position taken before leaving; saving on exit should record the dropped log within
            // 2.5 units of it.
            var player = Session.Find<PlayerView>().transform.position;
            session.Run("click InventoryButton", "click ExitToHomeButton", "wait 1");
            Assert.Contains(WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.ItemsInWorld,
                i => i.ItemId == 0 && Vector3.Distance(i.Position, player) < 2.5f);
        }

        [Fact]
        public void CraftTabCraftsWhatIsHeldAndDeviceTabsCloseWithThePanel()
        {
            var session = Play.InWorld();
            Give(0, 0, 3, 3, 3, 3, 4, 4);
            // In the craft tab, slot 1 is the first recipe with its output count; the campfire tab
            // is absent when the panel is opened from the button.
            var screen = session.Run("click InventoryButton", "click CraftTabButton", "show");
            Assert.Contains("[InventorySlot/Button#1: Wooden stick x2]", screen);
            Assert.DoesNotContain("CampfireTab", screen);
            screen = session.Run("click InventorySlot/Button#1", "show");
            Assert.Contains("RecipeListItem: Wooden log 2/1", screen);
            Assert.Contains("[CraftButton: Craft]", screen);
            // Cleared so the Craft sound checked below can only come from this craft.
            AudioSource.Played.Clear();
            screen = session.Run("click CraftButton", "show");
            Assert.Contains("RecipeListItem: Wooden log 1/1", screen);
            // The recipe needs one log; crafting uses one of the two and adds two of item 4, 2 + 2
            // = 4.
            Assert.Equal(4, InventorySaveRepository.GetCountOfItem(4));
            Assert.Contains("Craft", AudioSource.Played);

            // The implement recipe needs 2 sticks and 2 stones; with 4 of each, two crafts use all
            // the stones, the craft button goes and two item 5 cells with different codes appear.
            screen = session.Run("click ImplementsTab", "click InventorySlot/Button#1", "show");
            Assert.Contains("RecipeListItem: Wooden stick 4/2", screen);
            Assert.Contains("RecipeListItem: Stone 4/2", screen);
            screen = session.Run("click CraftButton", "click CraftButton", "show");
            Assert.Contains("RecipeListItem: Stone 0/2", screen);
            Assert.DoesNotContain("[CraftButton", screen);
            var axes = InventorySaveRepository.GetAll().Where(c => c.ItemId == 5).ToList();
            Assert.Equal(2, axes.Count);
            Assert.NotEqual(axes[0].UniqueCode, axes[1].UniqueCode);

            // The log and two axes are left; sticks, stones and eleven hammers bring that to 16
            // cells, a full inventory.
            Give(4, 4, 4, 3, 3, 31, 31, 31, 31, 31, 31, 31, 31, 31, 31, 31);
            screen = session.Run("click InventorySlot/Button#4", "show");
            Assert.Contains("RecipeListItem: Wooden stick 3/3", screen);
            // A full inventory blocks the craft: the button says so, and no item 32 appears.
            Assert.Contains("[CraftButton: Inventory is full]", screen);
            session.Run("click CraftButton");
            Assert.Equal(0, InventorySaveRepository.GetCountOfItem(32));

            // Tapping the campfire in the world opens its tab with the cooked meat recipe; once
            // the panel closes and reopens from the button, the tab is gone.
            screen = session.Run("click InventoryButton", "goto Campfire", "tap Campfire", "show");
            Assert.Contains("[CampfireTab", screen);
            Assert.Contains("[InventorySlot/Button#1: Cooked meat x1]", screen);
            screen = session.Run("click InventoryButton", "click InventoryButton", "click CraftTabButton", "show");
            Assert.DoesNotContain("CampfireTab", screen);
        }

        [Fact]
        public void HammerBuildsConstructionsThatAreSavedAndLoaded()
        {
            var session = Play.InWorld();
            Give(31, 40, 40, 50);
            session.Run("click InventoryButton", "click InventorySlot/Button#1", "click EquipButton", "click InventoryButton");
            // After the drag the construction slot lists the two foundations, and the preview is
            // shown and buildable.
            var screen = session.Run("click BuildToggleButton", "drag 0 -200", "wait 0.2", "show");
            Assert.Contains("[CurrentConstructionSlotView/Button#1: Wooden foundation x2]", screen);
            var build = Session.Find<PlayerBuildView>();
            var spot = build.currentPreview.transform.position;
            Assert.True(build.currentPreview.gameObject.activeSelf && build.currentPreview.IsBuildable);
            // The preview's z is snapped to a whole number.
            Assert.Equal(Mathf.Round(spot.z), spot.z);
            // R raises the preview, F brings it back to exactly the same spot, and E turns it
            // about y.
            session.Run("hold R 0.3");
            Assert.True(build.currentPreview.transform.position.y > spot.y);
            session.Run("hold F 0.3");
            Assert.Equal(spot, build.currentPreview.transform.position);
            session.Run("hold E 0.3");
            var turned = build.currentPreview.transform.rotation.eulerAngles;
            Assert.NotEqual(0f, turned.y);

            // Placing uses one foundation and 3 hammer durability, 60 to 57, and saves a record
            // with the preview's id, spot and turned rotation.
            screen = session.Run("click SetConstructionButton", "wait 0.2", "show");
            Assert.Contains("[CurrentConstructionSlotView/Button#1: Wooden foundation x1]", screen);
            Assert.Equal(turned, Records.Single().Rotation);
            var hammer = InventorySaveRepository.GetAll().Single(c => c.ItemId == 31);
            Assert.Equal(57, hammer.Durability);
            Assert.Equal(40, Records.Single().ConstructionId);
            Assert.Equal(spot, Records.Single().Position);
            // A second placement at the occupied spot is refused, leaving one record.
            session.Run("click SetConstructionButton", "wait 0.2");
            Assert.False(build.currentPreview.IsBuildable);
            Assert.Single(Records);

            // Three durability is one placement's worth, so the next placement breaks the hammer.
            hammer.Durability = 3;
            // Alpha7 makes item 47 the current object with its own preview while the slot still
            // lists the campfire; Previous then Next return to the campfire, which is placed as
            // construction 50.
            screen = session.Run("click NextConstructionButton", "drag 0 100", "wait 0.2", "key Alpha7", "show");
            Assert.Contains("[CurrentConstructionSlotView/Button#1: Campfire x1]", screen);
            Assert.Equal(47, build.currentObject.ItemId);
            Assert.Equal(build.currentObject.preview.name + "(Clone)", build.currentPreview.name);
            screen = session.Run("click PreviousConstructionButton", "click NextConstructionButton", "click SetConstructionButton", "wait 0.2", "show");
            Assert.Equal(50, Records[1].ConstructionId);
            // The hammer is gone after placing, so the build toggle is hidden, and the placed
            // campfire opens its tab.
            Assert.Equal(0, InventorySaveRepository.GetCountOfItem(31));
            Assert.DoesNotContain("BuildToggleButton", screen);
            Assert.Contains("[CampfireTab", session.Run("goto Campfire", "tap Campfire", "show"));

            // Leaving for the home screen and loading the world again rebuilds constructions under
            // a Constructions parent: the foundation at its spot and the campfire device with its
            // record.
            session.Run("click InventoryButton", "click ExitToHomeButton", "wait 1", "click Isle/ItemButton", "wait 2");
            var loaded = Session.Objects().Where(o => o.transform.parent?.name == "Constructions").ToList();
            Assert.Contains(loaded, o => o.name == "WoodenFoundation(Clone)" && o.transform.position == spot);
            Assert.Contains(loaded, o => o.GetComponent<DeviceView>()?.ConstructionInWorld?.ConstructionId == 50);
            Assert.Contains("[CampfireTab", session.Run("goto Campfire", "tap Campfire", "show"));
        }

        [Fact]
        public void InventoryStacksResourcesAndKeepsImplementsApartByCode()
        {
            Play.Start();
            SavingManager.Instance.SaveData.CurrentCharacter = new Character();
            var log = Assets.GetItem(0);
            var axe = Assets.GetItem(5);
            // Two logs stack in one cell with an empty code; two axes take a cell each with
            // different codes, and GetCountOfItem counts both.
            InventorySaveRepository.AddItem(log);
            InventorySaveRepository.AddItem(log);
            InventorySaveRepository.AddItem(axe);
            InventorySaveRepository.AddItem(axe);
            var cells = InventorySaveRepository.GetAll();
            Assert.Equal(new[] { 2, 1, 1 }, cells.Select(c => c.Count));
            Assert.Equal(string.Empty, cells[0].UniqueCode);
            Assert.NotEqual(cells[1].UniqueCode, cells[2].UniqueCode);
            Assert.Equal(2, InventorySaveRepository.GetCountOfItem(5));
            // The axe cannot be taken although only 3 of 16 cells are used, so this check is about
            // joining a held stack, not free room.
            Assert.True(InventorySaveRepository.IsCanBeTaked(log));
            Assert.False(InventorySaveRepository.IsCanBeTaked(axe));

            var broken = new List<string>();
            System.Action<int, string> onBroken = (id, code) => broken.Add(code);
            InventorySaveRepository.OnDurabilityEmpty += onBroken;
            var code = cells[2].UniqueCode;
            // 60 less 50 leaves 10; the next 50 stops at zero and reports the break once with this
            // code, while the other axe keeps 60.
            InventorySaveRepository.DecreaseDurability(axe, code, 50);
            Assert.Equal(10, cells[2].Durability);
            InventorySaveRepository.DecreaseDurability(axe, code, 50);
            InventorySaveRepository.OnDurabilityEmpty -= onBroken;
            Assert.Equal(0, cells[2].Durability);
            Assert.Equal(new[] { code }, broken);
            Assert.Equal(60, cells[1].Durability);

            // The cells list, read once above, shows these changes, so GetAll hands back the live
            // list. Removing by code takes that axe's cell; removing a log takes one from its
            // stack.
            InventorySaveRepository.RemoveItem(5, code);
            InventorySaveRepository.RemoveItem(0);
            Assert.Equal(new[] { 1, 1 }, cells.Select(c => c.Count));
            // The last log empties its cell, which goes; the axe left is the one whose durability
            // was never used.
            InventorySaveRepository.RemoveItem(0);
            Assert.Equal(5, cells.Single().ItemId);
            Assert.NotEqual(code, cells.Single().UniqueCode);

            // Full counts cells, not items: 16 of them, whatever their stacks.
            for (var i = 0; i < 14; i++)
            {
                // One axe plus 14 makes 15 cells, not yet full; the log then makes 16.
                InventorySaveRepository.AddItem(axe);
            }

            Assert.False(InventorySaveRepository.IsFull());
            InventorySaveRepository.AddItem(log);
            Assert.True(InventorySaveRepository.IsFull());
            Assert.True(InventorySaveRepository.IsCanBeTaked(log));
        }

        [Fact]
        public void RightHandHoldsOneToolMatchedByItsCode()
        {
            Play.Start();
            SavingManager.Instance.SaveData.CurrentCharacter = new Character();
            // IsEquipped matches both the item id and the code.
            EquipmentSaveRepository.Equip(5, Hand.RightHand, "a");
            Assert.True(EquipmentSaveRepository.IsEquipped(5, "a"));
            Assert.False(EquipmentSaveRepository.IsEquipped(5, "b"));
            // Equipping another tool in the same hand replaces the first.
            EquipmentSaveRepository.Equip(31, Hand.RightHand, "c");
            Assert.False(EquipmentSaveRepository.IsEquipped(5, "a"));
            Assert.Equal(31, EquipmentSaveRepository.GetEquippedCell(Hand.RightHand).ItemId);
            // Unequipping with the wrong code leaves the tool in place.
            EquipmentSaveRepository.Unequip(31, "a");
            Assert.True(EquipmentSaveRepository.IsEquipped(31, "c"));
            EquipmentSaveRepository.Unequip(31, "c");
            Assert.Null(EquipmentSaveRepository.GetEquippedCell(Hand.RightHand));
            // Unequipping by hand removes the cell entry, so the list is empty rather than holding
            // an empty slot.
            EquipmentSaveRepository.Equip(32, Hand.RightHand, "d");
            EquipmentSaveRepository.Unequip(Hand.RightHand);
            Assert.Empty(SavingManager.Instance.SaveData.CurrentCharacter.Equipment.Cells);
        }

        [Fact]
        public void ConstructionRecordsLoadAtTheirPoseAndDevicesKeepTheirRecord()
        {
            Play.Start();
            // The loader is found among all objects, inactive ones included.
            var loader = Session.Objects(true).Select(o => o.GetComponent<ConstructionsInWorldLoader>()).First(l => l != null);
            var holder = new ConstructionsInWorldHolder();
            holder.Constructions.Add(new ConstructionInWorld { ConstructionId = 41, Position = new Vector3(1, 60, 2), Rotation = new Vector3(0, 90, 0) });
            holder.Constructions.Add(new ConstructionInWorld { ConstructionId = 53, Position = new Vector3(4, 60, 2) });
            loader.Load(holder);
            var built = Session.Objects(true).Where(o => o.transform.parent?.name == "Constructions").ToList();
            // Both are built in record order under a Constructions parent, at the record's
            // position and yaw; only the device gets a DeviceView, which holds the very record
            // object, with its type taken from the construction.
            Assert.Equal(new[] { "WoodenWall(Clone)", "Anvil(Clone)" }, built.Select(o => o.name));
            Assert.Equal(new Vector3(1, 60, 2), built[0].transform.position);
            Assert.Equal(90, built[0].transform.eulerAngles.y, 3);
            Assert.Null(built[0].GetComponent<DeviceView>());
            Assert.Same(holder.Constructions[1], built[1].GetComponent<DeviceView>().ConstructionInWorld);
            Assert.Equal(DeviceModel.DeviceType.Anvil, built[1].GetComponent<DeviceView>().Type);

            // Loading the next world's records lets go of the previous list.
            loader.Load(new ConstructionsInWorldHolder());
            // Assert.Empty shows that the old holder's list is cleared in place.
            Assert.Empty(holder.Constructions);
        }
    }
}
