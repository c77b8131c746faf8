/*
 * Drives the menu scene through a host session with text commands (click, type, slide, key, wait,
 * show) and checks the printed screen, the scene objects and the saved data. Every test begins
 * with Play.Start, which wipes the data folder unless fresh is false. A later Start with fresh
 * false therefore acts as a restart that must find what the earlier session saved. Screens are
 * plain text, so checks search them for lines such as "Panels: ..." or "[x] Toggle", and Count
 * catches rows that are listed twice. The last two tests skip the menu and call SavingManager and
 * the save repositories directly.
 */
namespace Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Fennolix.SavingSystem;
    using Fennolix.SavingSystem.Repositories;
    using Host;
    using UnityEngine;
    using UnityEngine.UI;
    using Xunit;

    public class MenuTests
    {
        /// <summary>
        /// Regex.Escape makes brackets, dots and question marks in text match literally, so the
        /// result is a plain occurrence count; a list that shows "NameText: Bob" twice gives 2.
        /// </summary>
        private static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        [Fact]
        public void StartPicksTheLanguageAndShowsTheVersion()
        {
            // Each pair is a language code and the play label expected for it; the de case expects
            // the same "Play" label as the default en start.
            foreach (var (language, play) in new[] { ("ru", "Играть"), ("es", "Jugar"), ("de", "Play") })
            {
                var screen = Play.Start(language: language).Run("show");
                Assert.Contains("Scene FennolixMenuScene", screen);
                Assert.Contains($"[PlayButton: {play}]", screen);
                Assert.Contains("VersionText: " + Session.Version, screen);
            }
        }

        [Fact]
        public void BackButtonsAndTheBackKeyStepBackAndQuitAtTheTop()
        {
            // One session walks the whole menu, and each step's screen is checked before the next
            // command, so a wrong back target fails at the step that caused it.
            var session = Play.Start();
            Assert.Contains("Panels: MainMenu, CharactersScreen", session.Run("click PlayButton", "show"));
            Assert.Contains("Panels: MainMenu, MainScreen", session.Run("click BackButton", "show"));
            Assert.Contains("Panels: MainMenu, SettingsScreen", session.Run("click SettingsButton", "show"));
            Assert.Contains("Panels: MainMenu, MainScreen", session.Run("click BackButton", "show"));
            // Bob is created so that Bob/ItemButton exists; the "row/button" form addresses a
            // button inside one list row.
            session.Run("click PlayButton", "click CreateCharacterButton", "type NameInputField Bob", "click OkayButton", "wait 1");
            Assert.Contains("Panels: MainMenu, WorldsScreen", session.Run("click Bob/ItemButton", "show"));
            Assert.Contains("Panels: MainMenu, CharactersScreen", session.Run("click BackButton", "show"));
            // Escape on the worlds screen goes back to the characters screen, the same target as
            // its BackButton, and a second Escape on the characters screen returns to the main
            // screen.
            Assert.Contains("Panels: MainMenu, CharactersScreen", session.Run("click Bob/ItemButton", "key Escape", "show"));
            Assert.Contains("Panels: MainMenu, MainScreen", session.Run("key Escape", "show"));
            Assert.Contains("Panels: MainMenu, MainScreen", session.Run("click SettingsButton", "key Escape", "show"));
            // Every Escape so far only stepped back one level; Quit becomes true only when Escape
            // is pressed while the main screen is already showing.
            Assert.False(session.Quit);
            session.Run("key Escape");
            Assert.True(session.Quit);
        }

        [Fact]
        public void SettingsChangeTheSceneAndAreKeptAfterARestart()
        {
            var first = Play.Start();
            // Slider values are given unrounded. 150.7 shows as 151 and reaches the terrain as
            // 151, but quality 1.25 shows as 1.3 while QualitySettings.lodBias receives the exact
            // 1.25. Only the quality display is rounded; the applied value is not.
            var screen = first.Run("click SettingsButton", "slide DetailDistanceSlider 150.7", "slide CameraDistanceSlider 655",
                "slide QualitySlider 1.25", "click ShadowsToggle", "click SoundsToggle", "show");
            Assert.Contains("DetailDistanceValueText: 151", screen);
            Assert.Contains("CameraDistanceValueText: 655", screen);
            Assert.Contains("QualityValueText: 1.3", screen);
            Assert.Equal(151, Session.FindNamed("StartTerrain").GetComponent<Terrain>().detailObjectDistance);
            Assert.Equal(655, Session.FindNamed("MenuCamera").GetComponent<Camera>().farClipPlane);
            Assert.Equal(1.25f, QualitySettings.lodBias);
            // A single click on ShadowsToggle is expected to leave QualitySettings.shadows at
            // HardOnly.
            Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
            first.Run("click BackButton");

            // With fresh false the data folder stays and only the SavingManager singleton is
            // reset, so the camera's far clip of 655 must come from the saved settings before any
            // click.
            var session = Play.Start(fresh: false);
            Assert.Equal(655, Session.FindNamed("MenuCamera").GetComponent<Camera>().farClipPlane);
            screen = session.Run("click SettingsButton", "show");
            // The slider reloads at the rounded 151, not 150.7, and SoundsToggle, clicked once in
            // the first session, reads as off.
            Assert.Contains("DetailDistanceSlider <151>", screen);
            Assert.Contains("QualityValueText: 1.3", screen);
            Assert.Contains("[ ] SoundsToggle", screen);
        }

        [Fact]
        public void CharactersAreCreatedRemovedWithConfirmAndSelected()
        {
            var session = Play.Start();
            session.Run("click PlayButton", "click CreateCharacterButton");
            // The text is set on the InputField directly rather than typed, so a whitespace-only
            // name reaches OkayButton; the popup staying on screen shows that blank names are
            // refused.
            Session.FindNamed("NameInputField").GetComponent<InputField>().text = "  ";
            var screen = session.Run("click OkayButton", "wait 1", "show");
            Assert.Contains("CreateCharacterPopupView", screen);
            session.Run("type NameInputField Bob", "click OkayButton", "wait 1", "click CreateCharacterButton", "type NameInputField Ann", "click OkayButton", "wait 1");
            // Gold is changed in the save data and written with Save, so the restart below can
            // show that the list reads gold from the file.
            SavingManager.Instance.SaveData.Characters[0].Gold = 25;
            SavingManager.Instance.Save();

            session = Play.Start(fresh: false);
            screen = session.Run("click PlayButton", "show");
            Assert.Contains("NameText: Bob\nGoldCountText: 25", screen.Replace("\r", string.Empty));
            // Ann must appear exactly once after the restart's reload.
            Assert.Equal(1, Count(screen, "NameText: Ann"));
            // Removing a character first asks for confirmation with the character's name.
            Assert.Contains("Do you want to delete Ann?", session.Run("click Ann/RemoveButton", "wait 1", "show"));
            // Cancel keeps Ann and closes the confirmation without bringing back the create popup.
            screen = session.Run("click CancelButton", "wait 1", "show");
            Assert.Contains("NameText: Ann", screen);
            Assert.DoesNotContain("CreateCharacterPopupView", screen);
            // Confirming removes Ann from the screen and leaves Bob listed once.
            screen = session.Run("click Ann/RemoveButton", "wait 1", "click ConfirmButton", "wait 1", "show");
            Assert.DoesNotContain("Ann", screen);
            Assert.Equal(1, Count(screen, "NameText: Bob"));
            Assert.Contains("Panels: MainMenu, WorldsScreen", session.Run("click Bob/ItemButton", "show"));
            // Selecting a row both opens the worlds screen and sets SaveData.CurrentCharacter.
            Assert.Equal("Bob", SavingManager.Instance.SaveData.CurrentCharacter.Name);

            // A further restart shows that the removal reached the save file, not only the screen.
            Assert.DoesNotContain("Ann", Play.Start(fresh: false).Run("click PlayButton", "show"));
        }

        [Fact]
        public void WorldsAreGeneratedListedRemovedWithConfirmAndLoaded()
        {
            var session = Play.Start();
            var screen = session.Run("click PlayButton", "click CreateCharacterButton", "type NameInputField Bob", "click OkayButton", "wait 1",
                "click Bob/ItemButton", "click CreateWorldButton", "wait 1", "type NameInputField Isle", "show");
            // The tutorial toggle starts on when the first world is created.
            Assert.Contains("[x] EnableTutorialToggle", screen);
            // Half a second into generation, Okay is disabled with a wait label, and the progress
            // matches 1 to 99 of 100 ([1-9]\d?), so generation must be running and not yet
            // finished.
            screen = session.Run("click OkayButton", "wait 0.5", "show");
            Assert.Contains("[OkayButton: Please wait...] (disabled)", screen);
            Assert.Matches(@"Generating world: [1-9]\d?/100", screen);
            // After four more seconds the new world is listed once, with day 1 and the current
            // version, and its file is Worlds/Isle.wld under the data folder.
            screen = session.Run("wait 4", "show");
            Assert.Equal(1, Count(screen, "NameText: Isle"));
            Assert.Contains("NameText: Isle\nDayNumberText: 1\nVersionText: " + Session.Version, screen.Replace("\r", string.Empty));
            Assert.True(File.Exists(Path.Combine(Play.Data, "Worlds", "Isle.wld")));
            Assert.Contains("Do you want to delete Isle ?", session.Run("click Isle/RemoveButton", "wait 1", "show"));
            Assert.Contains("NameText: Isle", session.Run("click CancelButton", "wait 1", "show"));

            // Clicking the row shows a loading screen first, and two seconds later the game HUD
            // with full health.
            Assert.Contains("LoadingText: Loading", session.Run("click Isle/ItemButton", "show"));
            Assert.Contains("HealthbarView 100%", session.Run("wait 2", "show"));
            // The world keeps the tutorial flag from the toggle, and the player spawns above the
            // ocean level.
            Assert.True(SavingManager.Instance.SaveData.CurrentWorld.WorldQuestsData.IsTutorial);
            Assert.True(Session.Find<Fennolix.Environment.Player.PlayerView>().transform.position.y > Scenes.OceanLevel);

            session.Run("key Escape", "wait 1");
            // With an item now in the inventory, the create-world popup is expected to show the
            // tutorial toggle both off and not interactable.
            InventorySaveRepository.AddItem(Assets.GetItem(0));
            session.Run("click CreateWorldButton", "wait 1");
            var toggle = Session.FindNamed("EnableTutorialToggle").GetComponent<Toggle>();
            Assert.False(toggle.isOn || toggle.interactable);
            // Confirmed removal must clear the on-screen row, the WorldsInfo entry and the .wld
            // file.
            screen = session.Run("click CloseButton", "wait 1", "click Isle/RemoveButton", "wait 1", "click ConfirmButton", "wait 1", "show");
            Assert.DoesNotContain("Isle", screen);
            Assert.Empty(SavingManager.Instance.SaveData.WorldsInfo);
            Assert.False(File.Exists(Path.Combine(Play.Data, "Worlds", "Isle.wld")));
        }

        [Fact]
        public void SavingManagerReadsBsonAndBase64FilesAndMatchesWorldNamesWithoutCase()
        {
            Play.Start();
            var saving = SavingManager.Instance;
            // The save under the name BAY is expected to update the Bay entry. The single info
            // entry keeps the name Bay and version 0.9 and takes day 5, so world names match
            // without case, and the missing Version in the second World does not overwrite 0.9.
            saving.CreateWorldFile(new World { Name = "Bay", Version = "0.9" });
            Assert.True(File.Exists(Path.Combine(Play.Data, "Worlds", "Bay.wld")));
            saving.SaveWorldFile(new World { Name = "BAY", Day = 5 });
            var info = Assert.Single(saving.SaveData.WorldsInfo);
            Assert.Equal(("Bay", "0.9", 5), (info.Name, info.Version, info.Day));

            var file = Path.Combine(Play.Data, "Worlds", "BAY.wld");
            saving.LoadWorldFile("BAY");
            Assert.Equal(5, saving.SaveData.CurrentWorld.Day);
            // The world file is replaced with Base64 text of its own bytes, and the reload must
            // still give day 5, so LoadWorldFile reads both the binary and the Base64 form.
            File.WriteAllText(file, Convert.ToBase64String(File.ReadAllBytes(file)));
            // CurrentWorld is cleared first, so the day 5 can only come from the rewritten file.
            saving.SaveData.CurrentWorld = null;
            saving.LoadWorldFile("BAY");
            Assert.Equal(5, saving.SaveData.CurrentWorld.Day);

            saving.SaveData.Characters.Add(new Character { Name = "Eve", Gold = 7 });
            saving.Save();
            var summary = Path.Combine(Play.Data, "save_file.wld");
            // save_file.wld is Base64-encoded the same way; after the restart it must still yield
            // Eve's 7 gold and the world's day 5.
            File.WriteAllText(summary, Convert.ToBase64String(File.ReadAllBytes(summary)));
            Play.Start(fresh: false);
            Assert.Equal(7, Assert.Single(SavingManager.Instance.SaveData.Characters).Gold);
            Assert.Equal(5, SavingManager.Instance.SaveData.WorldsInfo.Single().Day);
        }

        [Fact]
        public void RepositoriesClampAndEquipKeepsOneCellPerSlot()
        {
            Play.Start();
            // The repositories act on SaveData.CurrentCharacter, so the test installs its own
            // character and reads the results from it.
            var character = SavingManager.Instance.SaveData.CurrentCharacter = new Character { Hp = 90, HnP = 90, Oxygen = 10, Gold = 10 };
            // Adding 25 to 90 is capped at 100 for both health and hunger.
            PlayerSaveRepository.AddHealthPoints(25);
            PlayerSaveRepository.AddHungryPoints(25);
            Assert.Equal((100, 100), (character.Hp, character.HnP));
            // Subtractions floor at zero: hunger 100-150, oxygen 10-15 and gold 10-25 all end at
            // 0.
            PlayerSaveRepository.SubstractHungryPoints(150);
            PlayerSaveRepository.SubstractOxygen(15);
            PlayerSaveRepository.SubstractGold(25);
            Assert.Equal((0, 0, 0), (character.HnP, character.Oxygen, character.Gold));
            // Gold has no 100 cap: 0 plus 500 gives 500.
            PlayerSaveRepository.AddGold(500);
            Assert.Equal(500, character.Gold);

            var slot = EquipmentCell.EquipmentCellType.RightHand;
            // A second Equip into the same slot replaces the first, leaving one cell with item 30;
            // item 5 with code axe is then no longer equipped.
            EquipmentSaveRepository.Equip(5, slot, "axe");
            EquipmentSaveRepository.Equip(30, slot, "pick");
            Assert.Equal(30, Assert.Single(character.Equipment.Cells).ItemId);
            Assert.False(EquipmentSaveRepository.IsEquipped(5, "axe"));
            // Unequip by id and code acts only on an exact match, so 30 with axe leaves the pick
            // in place; Unequip by slot then clears it.
            EquipmentSaveRepository.Unequip(30, "axe");
            Assert.True(EquipmentSaveRepository.IsEquipped(30, "pick"));
            EquipmentSaveRepository.Unequip(slot);
            Assert.Empty(character.Equipment.Cells);

            var emptied = 0;
            Action onEmpty = () => emptied++;
            // Taking 150 from 100 health floors at 0 and raises OnHealthEmpty once. The handler is
            // removed because the static event would otherwise outlive this test.
            PlayerSaveRepository.OnHealthEmpty += onEmpty;
            PlayerSaveRepository.SubstractHealthPoints(150);
            PlayerSaveRepository.OnHealthEmpty -= onEmpty;
            Assert.Equal((0, 1), (character.Hp, emptied));
        }
    }
}
