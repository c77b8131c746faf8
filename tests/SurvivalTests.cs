/*
 * Plays worlds loaded through Play.InWorld and checks hunger, oxygen, death and relive against the
 * saved player values and the printed screen. Time either runs through session waits or is forced.
 * Tick writes a component's private _currentTime by reflection and steps the engine once, so one
 * timed effect fires on that frame and can be checked alone. UnderSea finds a point in the ocean
 * to place the player at, and Die empties health and waits through the game over so the gold it
 * took can be measured.
 */
namespace Tests
{
    using System.Linq;
    using System.Reflection;
    using Fennolix.Components;
    using Fennolix.Core;
    using Fennolix.CoreUI;
    using Fennolix.Environment.Player;
    using Fennolix.GameOver;
    using Fennolix.InventorySystem;
    using Fennolix.SavingSystem;
    using Fennolix.SavingSystem.Repositories;
    using Host;
    using UnityEngine;
    using UnityEngine.UI;
    using Xunit;

    public class SurvivalTests
    {
        private static PlayerView Player => Session.Find<PlayerView>();

        /// <summary>
        /// First throws when no object has a T, so a missing bar or panel fails the test
        /// immediately.
        /// </summary>
        private static T Get<T>() where T : Component =>
            Session.Objects(true).Select(o => o.GetComponent<T>()).First(c => c != null);

        /// <summary>Lets the component's timer run out, so its next frame ticks.</summary>
        private static void Tick<T>(float interval) where T : Component
        {
            // Setting _currentTime to a full interval makes the timer read as expired, so the
            // single Engine.Step runs exactly one tick. If the field name does not match, GetField
            // returns null and SetValue throws.
            typeof(T).GetField("_currentTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Get<T>(), interval);
            Engine.Step();
        }

        /// <summary>
        /// Walks the diagonal x = z in 20-unit steps until the sampled terrain height is below 45,
        /// then returns a point depth below OceanLevel there; a negative depth gives a point above
        /// the surface.
        /// </summary>
        private static Vector3 UnderSea(float depth)
        {
            for (var x = 0f; ; x += 20f)
            {
                if (Terrain.activeTerrain.SampleHeight(new Vector3(x, 0, x)) < 45f)
                {
                    return new Vector3(x, Scenes.OceanLevel - depth, x);
                }
            }
        }

        private static int Die(Session session)
        {
            // Gold is read before and after the death, so the result is the amount the game over
            // took; at 1.6 seconds the death test already shows the loss text.
            var gold = PlayerSaveRepository.GetGold();
            PlayerSaveRepository.SubstractHealthPoints(100);
            session.Run("wait 1.6");
            return gold - PlayerSaveRepository.GetGold();
        }

        [Fact]
        public void HungerTicksMoveTheBarsAndTheDangerEffectPulsesUntilFed()
        {
            var session = Play.InWorld();
            PlayerSaveRepository.SetHealthPoints(50);
            // At 21 hunger, one tick within six seconds brings hunger to 20, and at that level
            // health stays at 50.
            PlayerSaveRepository.SetHungryPoints(21);
            var screen = session.Run("wait 6", "show");
            Assert.Contains("HungerbarView 20%", screen);
            Assert.Contains("HealthbarView 50%", screen);
            var danger = Wiring.Get<Image>(Get<HungerbarView>().GetComponentInChildren<DangerBarComponent>(), "_image");
            // Ten alpha samples 0.1 seconds apart must span more than 0.5, which shows the danger
            // image pulsing.
            var alphas = Enumerable.Range(0, 10).Select(_ => { session.Run("wait 0.1"); return danger.color.a; }).ToList();
            Assert.True(alphas.Max() - alphas.Min() > 0.5f);

            // At 60 hunger one tick gives 59 and heals health from 50 to 54, the same heal as
            // above 50 in the tick table; the danger colour then stays fixed for half a second.
            PlayerSaveRepository.SetHungryPoints(60);
            screen = session.Run("wait 6", "show");
            Assert.Contains("HungerbarView 59%", screen);
            Assert.Contains("HealthbarView 54%", screen);
            var calm = danger.color;
            session.Run("wait 0.5");
            Assert.Equal(calm, danger.color);
        }

        [Fact]
        public void UnderwaterShowsTheEffectAndOxygenBarUntilSurfacing()
        {
            var session = Play.InWorld();
            // The played-sound list is cleared so the splash count covers only going under and
            // coming up.
            AudioSource.Played.Clear();
            Player.transform.position = UnderSea(3);
            var screen = session.Run("wait 1.1", "show");
            Assert.Contains("OxygenbarView 97%", screen);
            screen = session.Run("wait 1", "show");
            Assert.Contains("OxygenbarView 93%", screen);
            Assert.Contains("WaterSplash", AudioSource.Played);
            Assert.NotNull(GameObject.Find("UnderwaterEffect"));
            Assert.Null(GameObject.Find("Surface"));
            // The player stays within half a unit of the placed depth, neither sinking nor rising
            // over these two seconds.
            Assert.InRange(Player.transform.position.y, Scenes.OceanLevel - 3.5f, Scenes.OceanLevel - 2.5f);

            // One unit above the ocean level, the oxygen bar and underwater effect go away,
            // Surface returns and a second splash plays.
            Player.transform.position = UnderSea(-1);
            screen = session.Run("wait 0.1", "show");
            Assert.DoesNotContain("OxygenbarView", screen);
            Assert.Null(GameObject.Find("UnderwaterEffect"));
            Assert.NotNull(GameObject.Find("Surface"));
            Assert.Equal(2, AudioSource.Played.Count(s => s == "WaterSplash"));
        }

        [Fact]
        public void DeathDropsTheToolAndGoldAndReliveRespawnsWithItemsLeftBehind()
        {
            var session = Play.InWorld();
            PlayerSaveRepository.SetGold(100);
            InventorySaveRepository.AddItem(Assets.GetItem(5));
            InventorySaveRepository.AddItem(Assets.GetItem(3));
            InventorySaveRepository.AddItem(Assets.GetItem(3));
            // Item 5 is equipped with the unique code of the first inventory item and attached to
            // the hand, so the death can be checked to unequip it and empty the hand.
            EquipmentSaveRepository.Equip(5, EquipmentCell.EquipmentCellType.RightHand, InventorySaveRepository.GetAll()[0].UniqueCode);
            var core = Session.Find<CoreGameView>();
            core.UpdateInventory();
            core.EquipImplement(Assets.ItemPrefab(5).gameObject);
            // The death point is moved 6 units along x and z, so the items dropped there can be
            // told apart from the start point that relive returns to.
            var deathPoint = Player.transform.position += new Vector3(6, 0, 6);

            Player.TakeDamage(100);
            // Half a second after the damage, the panel is up without the relive button, the dark
            // overlay is partway in, the tool is unequipped and the hand is empty.
            var screen = session.Run("wait 0.5", "show");
            var dark = Wiring.Get<RectTransform>(Get<GameOverPanelView>(), "_darkEffectBackground").GetComponent<Image>();
            Assert.Contains("GameOverPanel", screen);
            Assert.DoesNotContain("ReliveButton", screen);
            Assert.InRange(dark.color.a, 0.1f, 0.4f);
            Assert.Null(EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand));
            Assert.Equal(0, Wiring.Get<Transform>(Get<HandView>(), "_implementPoint").childCount);
            Assert.Equal(PlayerModel.PlayerState.Dead, Player.CurrentState);

            // A second later the lost gold, between 10 and 49 of the 100 held, shows as a negative
            // number, and the overlay has reached alpha 0.5.
            screen = session.Run("wait 1", "show");
            var lost = 100 - PlayerSaveRepository.GetGold();
            Assert.InRange(lost, 10, 49);
            Assert.Contains("YouLostCointsText: -" + lost, screen);
            Assert.Equal(0.5f, dark.color.a, 2);

            // Relive restores health and hunger to 50 at the start point with an empty inventory,
            // and the two item 3 and the item 5 lie within 2 units of the death point.
            screen = session.Run("click ReliveButton", "wait 0.6", "show");
            Assert.DoesNotContain("GameOverPanel", screen);
            Assert.Contains("HealthbarView 50%", screen);
            Assert.Contains("HungerbarView 50%", screen);
            Assert.True(Vector3.Distance(WorldSaveRepository.GetStartPoint(), Player.transform.position) < 0.5f);
            Assert.Equal(PlayerModel.PlayerState.Alive, Player.CurrentState);
            Assert.Empty(InventorySaveRepository.GetAll());
            var dropped = Session.Objects().Select(o => o.GetComponent<ItemObjectView>())
                .Where(i => i != null && Vector3.Distance(i.transform.position, deathPoint) < 2f).Select(i => i.ItemId).OrderBy(id => id);
            Assert.Equal(new[] { 3, 3, 5 }, dropped);

            // Dying while building closes build mode with the hammer, so nothing can be placed.
            InventorySaveRepository.AddItem(Assets.GetItem(31));
            InventorySaveRepository.AddItem(Assets.GetItem(40));
            core.UpdateInventory();
            // The first slot is equipped and build mode is opened with a drag, which shows
            // SetConstructionButton; after the death neither it nor the build toggle may remain.
            screen = session.Run("click InventoryButton", "click InventorySlot/Button#1", "click EquipButton", "click InventoryButton",
                "click BuildToggleButton", "drag 0 -200", "wait 0.2", "show");
            Assert.Contains("[SetConstructionButton", screen);
            Die(session);
            screen = session.Run("show");
            Assert.DoesNotContain("SetConstructionButton", screen);
            Assert.DoesNotContain("BuildToggleButton", screen);
            session.Run("click ReliveButton", "wait 0.6");

            // Dying with the inventory open (time runs on in the tutorial): a tool equipped from the
            // open tooltip is dropped with the rest, and no tooltip is left on a dropped item.
            QuestsSaveRepository.EnableTutorial();
            InventorySaveRepository.AddItem(Assets.GetItem(5));
            InventorySaveRepository.AddItem(Assets.GetItem(23));
            core.UpdateInventory();
            session.Run("click InventoryButton", "click InventorySlot/Button#1");
            // The equip click and the second slot click happen during the game over, after the
            // death.
            Die(session);
            session.Run("click EquipButton", "click InventorySlot/Button#2", "click ReliveButton", "wait 0.6");
            screen = session.Run("show");
            Assert.Empty(InventorySaveRepository.GetAll());
            Assert.Null(EquipmentSaveRepository.GetEquippedCell(EquipmentCell.EquipmentCellType.RightHand));
            Assert.DoesNotContain("[UseButton", screen);
            // The tutorial is switched back off, since this world was made without it.
            QuestsSaveRepository.DisableTutorial();
        }

        [Fact]
        public void HungerTickHarmsAtZeroAndHealsFromFiftyUpToTheCap()
        {
            Play.InWorld();
            // Each row is hunger and health before and after one starvation tick. Hunger drops by
            // one, floored at zero. Health loses one when hunger ends at zero and gains four when
            // hunger started above 50, capped at 100 (98 becomes 100). Between those cases health
            // is unchanged.
            foreach (var (hunger, health, hungerAfter, healthAfter) in new[] { (1, 40, 0, 39), (0, 40, 0, 39), (30, 40, 29, 40), (50, 40, 49, 40), (51, 40, 50, 44), (80, 98, 79, 100) })
            {
                PlayerSaveRepository.SetHungryPoints(hunger);
                PlayerSaveRepository.SetHealthPoints(health);
                Tick<PlayerView>(PlayerModel.StarvationInterval);
                Assert.Equal((hungerAfter, healthAfter), (PlayerSaveRepository.GetHungryPoints(), PlayerSaveRepository.GetHealthPoints()));
            }
        }

        [Fact]
        public void OxygenDrainsEverySecondThenHealthAndRefillsOnSurfacing()
        {
            var session = Play.InWorld();
            Player.transform.position = UnderSea(3);
            session.Run("wait 0.1");
            // With oxygen at 2, each forced one-second tick takes one oxygen, and at zero it takes
            // one health instead: (1, 100), then (0, 99), then (0, 98).
            PlayerSaveRepository.SetOxygen(2);
            foreach (var (oxygen, health) in new[] { (1, 100), (0, 99), (0, 98) })
            {
                Tick<UnderwaterCameraView>(1f);
                Assert.Equal((oxygen, health), (PlayerSaveRepository.GetOxygen(), PlayerSaveRepository.GetHealthPoints()));
            }

            Assert.Contains("HealthbarView 98%", session.Run("show"));

            // Surfacing refills oxygen to MaxOxygen but does not restore the lost health.
            Player.transform.position = UnderSea(-1);
            session.Run("wait 0.1");
            Assert.Equal(PlayerModel.MaxOxygen, PlayerSaveRepository.GetOxygen());
            Assert.Equal(98, PlayerSaveRepository.GetHealthPoints());
        }

        [Fact]
        public void GoldLossIsCappedAtWhatIsHeld()
        {
            var session = Play.InWorld();
            // A death with only 9 gold takes all 9, below the 10 to 49 taken in the other deaths.
            // At 0 gold the text shows 0 with no minus sign.
            foreach (var gold in new[] { 9, 0 })
            {
                PlayerSaveRepository.SetGold(gold);
                Assert.Equal(gold, Die(session));
                Assert.Equal(0, PlayerSaveRepository.GetGold());
                Assert.Contains("YouLostCointsText: " + (gold > 0 ? "-" : string.Empty) + gold, session.Run("show"));
                session.Run("click ReliveButton", "wait 0.6");
            }
        }

        [Fact]
        public void OnlyTheFirstEmptyHealthOfAGameOverCounts()
        {
            var session = Play.InWorld();
            PlayerSaveRepository.SetGold(1000);
            var lost = Die(session);
            // Further damage and a starvation tick while the game over is showing must not take
            // gold a second time; after relive, a new death takes 10 to 49 again.
            PlayerSaveRepository.SubstractHealthPoints(1);
            PlayerSaveRepository.SetHungryPoints(0);
            Tick<PlayerView>(PlayerModel.StarvationInterval);
            Assert.Equal(1000 - lost, PlayerSaveRepository.GetGold());

            session.Run("click ReliveButton", "wait 0.6");
            Assert.InRange(Die(session), 10, 49);
        }
    }
}
