/*
 * Drives the game through scripted input to check the tutorial: its task order, resuming after
 * leaving the world, localized texts, sounds and hit particles, and the bare TutorialModel. Each
 * test starts a game through Play and sends command lines through Session.Run. It then reads state
 * back from the save repositories and from the text that "show" returns. Act turns a task type
 * into the input that completes it. Hear and Hit clear the static AudioSource and ParticleSystem
 * played lists before running commands, so only the sounds and effects those commands trigger are
 * compared.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Fennolix.Core;
    using Fennolix.Environment.ForestData;
    using Fennolix.Environment.Player;
    using Fennolix.SavingSystem.Repositories;
    using Fennolix.TutorialSystem;
    using Host;
    using Newtonsoft.Json.Linq;
    using UnityEngine;
    using Xunit;
    using TaskType = Fennolix.TutorialSystem.TutorialModel.TaskType;

    public class TutorialTests
    {
        /// <summary>
        /// Loads the table for one language from Resources/Localization/&lt;language&gt;.json under
        /// the test output directory; indexing it by a key such as "#COOKIE" gives the text the
        /// game is expected to show, or null if the key is absent.
        /// </summary>
        private static JObject Texts(string language) => JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", language + ".json")));

        private static void PickBerries(Session session)
        {
            // Searches afresh on each call, so a second call skips any bush whose HasBerries has
            // turned false.
            var bush = Session.Objects().Select(o => o.GetComponent<BushView>()).First(b => b != null && b.Bush.HasBerries);
            // Moves the player two units above the chosen bush, so the goto that follows starts
            // right next to it.
            Session.Find<PlayerView>().transform.position = bush.transform.position + Vector3.up * 2;
            session.Run("goto Bush", "tap Bush", "wait 1");
        }

        private static void Act(Session session, TaskType type)
        {
            // Each case is the input that completes that task type, and any type not listed is
            // completed with the generic highlighted Button. OpenInventory and CloseInventory
            // share a case because one inventory button both opens and closes the panel.
            switch (type)
            {
                case TaskType.Movement: session.Run("stick 0 1 2"); break;
                case TaskType.Rotation: session.Run("drag 300 0", "wait 0.6"); break;
                case TaskType.TouchCookie: session.Run("tap Cookie", "wait 1"); break;
                case TaskType.HealthHungryInfo: session.Run("wait 7"); break;
                case TaskType.OpenInventory:
                case TaskType.CloseInventory: session.Run("click HighlightContainer/InventoryButton"); break;
                case TaskType.PressUseButton: session.Run("click HighlightContainer/UseButton"); break;
                case TaskType.PressEquipButton: session.Run("click HighlightContainer/EquipButton"); break;
                case TaskType.OpenCraftTab: session.Run("click HighlightContainer/CraftTabButton"); break;
                case TaskType.OpenImplementsTab: session.Run("click HighlightContainer/ImplementsTab"); break;
                case TaskType.OpenInventoryTab: session.Run("click HighlightContainer/InventoryTabButton"); break;
                case TaskType.PressCraftButton: session.Run("click HighlightContainer/CraftButton"); break;
                case TaskType.CollectFungusAndBerries:
                    // Two fungus pickups and then two berry pickups, each followed by a one-second
                    // wait.
                    session.Run("goto WhiteFungus", "tap WhiteFungus", "wait 1", "goto WhiteFungus", "tap WhiteFungus", "wait 1");
                    PickBerries(session);
                    PickBerries(session);
                    break;
                case TaskType.CollectStoneAndWoodenLog:
                    // Two stones and then two wooden logs, gathered in the same way.
                    session.Run("goto Stone", "tap Stone", "wait 1", "goto Stone", "tap Stone", "wait 1",
                        "goto WoodenLog", "tap WoodenLog", "wait 1", "goto WoodenLog", "tap WoodenLog", "wait 1");
                    break;
                default: session.Run("click HighlightContainer/Button"); break;
            }
        }

        // Actions of other tasks that must leave the current one open.
        private static readonly Dictionary<TaskType, string> Wrong = new Dictionary<TaskType, string>
        {
            [TaskType.Rotation] = "stick 0 1 1", [TaskType.OpenCraftTab] = "click InventoryTabButton", [TaskType.OpenImplementsTab] = "click ResourcesTab",
        };

        /// <summary>
        /// Plays the whole tutorial. At each index it checks the saved task id and the first
        /// description text, may leave and resume, tries a wrong input where one is listed, and
        /// then completes the task with Act.
        /// </summary>
        [Fact]
        public void TutorialWalksThroughItsTasksInOrderResumesAndEnds()
        {
            var session = Play.InWorld(tutorial: true);
            var texts = Texts("en");
            var tasks = Assets.TutorialTasks;
            // Index of the first step where the player moves freely; the full hunger bar is only
            // required before it.
            var firstFree = tasks.FindIndex(t => t.TaskType == TaskType.CollectFungusAndBerries);
            // Left mid-step and resumed: while the health bar is lifted, and at the first free step.
            var leaveAt = new HashSet<int> { tasks.FindIndex(t => t.TaskType == TaskType.HealthHungryInfo), firstFree };
            for (var i = 0; i < tasks.Count; i++)
            {
                var task = tasks[i];
                var screen = session.Run("wait 0.5", "show");
                Assert.Equal(task.TaskId, QuestsSaveRepository.GetTutorialTaskId());
                Assert.Contains("Text: " + texts[task.Description[0]], screen);
                if (i < firstFree)
                {
                    Assert.Contains("HungerbarView 100%", screen);
                }

                // HashSet.Remove returns true only the first time, so each listed step is left
                // once. The i-- then repeats the same step, and the checks above confirm that the
                // saved task id and text survived the exit. Example: if HealthHungryInfo were
                // index 3, the loop would visit 3, leave, visit 3 again and go on.
                if (leaveAt.Remove(i))
                {
                    // At the free step the world is opened again at once, while the goal panel's hide is pending.
                    session.Run("click ExitToHomeButton", i == firstFree ? "wait 0.1" : "wait 1", "click Isle/ItemButton", "wait 2");
                    i--;
                    continue;
                }

                // At the free step the goal panel is up first. After it has had time to go and the
                // inventory has been opened and closed, the task conditions panel must exist.
                if (i == firstFree)
                {
                    Assert.True(Session.Find<GoalPanelView>() != null);
                    session.Run("wait 1.5", "click InventoryButton", "click InventoryButton", "wait 1");
                    Assert.True(Session.Find<TaskConditionsPanelView>() != null);
                }

                // The second craft step comes within 4 s of the first; its tooltip stays its full time.
                if (i == tasks.FindLastIndex(t => t.TaskType == TaskType.PressCraftButton))
                {
                    // Wiring reads the tooltip's private fields, so its current local y can be
                    // compared with its stored start y after three more seconds.
                    var tooltip = Session.Find<TutorialTooltipView>();
                    session.Run("wait 3");
                    Assert.Equal(Wiring.Get<Vector3>(tooltip, "_initPos").y, Wiring.Get<RectTransform>(tooltip, "_tooltipRectTransform").localPosition.y);
                }

                // Sends the listed wrong input and checks that the saved task id did not move on
                // before the right input is given.
                if (Wrong.TryGetValue(task.TaskType, out var wrong))
                {
                    session.Run(wrong, "wait 0.5");
                    Assert.Equal(task.TaskId, QuestsSaveRepository.GetTutorialTaskId());
                }

                Act(session, task.TaskType);
            }

            // After the last task the screen must drop every mention of Tutorial and show the
            // health bar. The save must also leave tutorial mode and hold item 5 in the right
            // hand.
            var ended = session.Run("wait 1", "show");
            Assert.DoesNotContain("Tutorial", ended);
            Assert.Contains("HealthbarView", ended);
            Assert.False(QuestsSaveRepository.IsTutorial());
            Assert.Equal(5, EquipmentSaveRepository.GetEquippedCell(Fennolix.SavingSystem.EquipmentCell.EquipmentCellType.RightHand)?.ItemId);
            // Reopening the same world must not bring the tutorial back.
            Assert.DoesNotContain("Tutorial", session.Run("click ExitToHomeButton", "wait 1", "click Isle/ItemButton", "wait 2", "show"));

            // A second tutorial world in the same run (a new character's) starts over and passes the cookie step.
            session.Run("click ExitToHomeButton", "wait 1", "click BackButton", "click CreateCharacterButton", "type NameInputField Ann", "click OkayButton", "wait 1",
                "click Ann/ItemButton", "wait 1", "click CreateWorldButton", "type NameInputField Isle2", "click OkayButton", "wait 4", "click Isle2/ItemButton", "wait 2");
            // Completing tasks 0 through the cookie step in the new character's world must leave
            // the saved id on the task after it, so tutorial progress starts over per character.
            var cookie = tasks.FindIndex(t => t.TaskType == TaskType.TouchCookie);
            for (var i = 0; i <= cookie; i++)
            {
                session.Run("wait 0.5");
                Act(session, tasks[i].TaskType);
            }

            Assert.Equal(tasks[cookie + 1].TaskId, QuestsSaveRepository.GetTutorialTaskId());
        }

        /// <summary>
        /// Clears both static lists before running, so the results hold only what these lines
        /// triggered. ToList copies them before a later call clears them again.
        /// </summary>
        private static (List<string> Sounds, List<string> Effects) Hear(Session session, params string[] lines)
        {
            AudioSource.Played.Clear();
            ParticleSystem.Played.Clear();
            session.Run(lines);
            return (AudioSource.Played.ToList(), ParticleSystem.Played.ToList());
        }

        /// <summary>
        /// Walks to a target and taps it. The hit must produce exactly the named particle effect
        /// and play the named sound first, or no sound when sound is null. The touched object is
        /// the nearest one with a Collider whose name starts with target or whose tag equals it.
        /// Every sound heard is returned so the caller can check more.
        /// </summary>
        private static List<string> Hit(Session session, string target, string sound, string effect)
        {
            session.Run("goto " + target);
            var player = Session.Find<PlayerView>().transform.position;
            var touched = Session.Objects().Where(o => (o.name.StartsWith(target) || o.tag == target) && o.GetComponent<Collider>() != null)
                .OrderBy(o => Vector3.Distance(o.transform.position, player)).First().transform.position;
            var (sounds, effects) = Hear(session, "tap " + target, "wait 0.6");
            Assert.Equal(new[] { effect }, effects);
            // Only x and z count. For example, an effect 1 unit east and 1.5 north of the object
            // is about 1.8 away and passes, whatever its height.
            var at = Session.FindNamed(effect).transform.position - touched;
            Assert.True(new Vector2(at.x, at.z).magnitude < 2);
            // Take(1) checks only the first sound, so other sounds in the same 0.6 s do not fail
            // the check.
            Assert.Equal(sound == null ? new string[0] : new[] { sound }, sounds.Take(1));
            return sounds;
        }

        /// <summary>
        /// Adds items 5, 30, 31, 40 and 0 in a non-tutorial world and checks the sound and hit
        /// effect of each action. It then switches the Sounds toggle off in settings and reopens
        /// the world. The same actions must then be silent while the StoneHit particles still
        /// appear.
        /// </summary>
        [Fact]
        public void SoundsPlayOnTheirEventsOnlyWithTheSettingOnAndHitsShowParticles()
        {
            var session = Play.InWorld();
            Assert.DoesNotContain("Tutorial", session.Run("show"));
            Assert.False(QuestsSaveRepository.IsTutorial());
            foreach (var id in new[] { 5, 30, 31, 40, 0 })
            {
                InventorySaveRepository.AddItem(Assets.GetItem(id));
            }

            // Refreshes the inventory view after items go straight into the repository, so the
            // slot buttons clicked below show them.
            Session.Find<CoreGameView>().UpdateInventory();
            Assert.Equal(new[] { "Take" }, Hear(session, "goto WoodenLog", "tap WoodenLog", "wait 1").Sounds);
            session.Run("click InventoryButton", "click InventorySlot/Button#1", "click EquipButton", "click InventoryButton");
            Hit(session, "Tree", "Chop", "WoodenHit");
            Hit(session, "Well", "WaterSplash", "WellDrink");
            // These four clicks must yield exactly two Craft sounds and nothing else.
            Assert.Equal(new[] { "Craft", "Craft" }, Hear(session, "click InventoryButton", "click CraftTabButton", "click CraftPanel/InventorySlot/Button", "click CraftButton").Sounds);
            session.Run("click InventoryTabButton", "click InventorySlot/Button#3", "click EquipButton", "click InventoryButton");
            Assert.Equal(new[] { "Build" }, Hear(session, "click BuildToggleButton", "click SetConstructionButton", "wait 0.5").Sounds);
            session.Run("click BuildToggleButton", "click InventoryButton", "click InventorySlot/Button#2", "click EquipButton", "click InventoryButton");
            Hit(session, "ClodRock1", "Chop", "StoneHit");
            Hit(session, "Pig", "MakeHit", "AnimalHit");
            // A GetHit sound must follow within a second of hitting the pig.
            Assert.Contains("GetHit", Hear(session, "wait 1").Sounds);
            Hit(session, "Zombie", "MakeHit", "NecroHit");

            // Goes home, into settings to flip SoundsToggle, and back into the same character and
            // world.
            session.Run("click ExitToHomeButton", "wait 1", "click BackButton", "click BackButton", "click SettingsButton", "click SoundsToggle", "click BackButton",
                "click PlayButton", "click Bob/ItemButton", "wait 1", "click Isle/ItemButton", "wait 2");
            Assert.Empty(Hear(session, "goto WoodenLog", "tap WoodenLog", "wait 1").Sounds);
            Assert.Empty(Hit(session, "ClodRock1", null, "StoneHit"));
        }

        /// <summary>
        /// For ru and es in turn, a fresh tutorial world must show that language's texts in several
        /// places. These are the first task, the cookie's name and description in the inventory,
        /// the create-world button and the delete confirmation with the world name Isle.
        /// </summary>
        [Fact]
        public void RuAndEsShowTheirOwnTextsInTheWorldAndInPopups()
        {
            foreach (var language in new[] { "ru", "es" })
            {
                var texts = Texts(language);
                var session = Play.InWorld(tutorial: true, language: language);
                Assert.Contains("Text: " + texts["#TUTORIAL_MOVE"], session.Run("wait 0.5", "show"));
                InventorySaveRepository.AddItem(Assets.GetItem(44));
                Session.Find<CoreGameView>().UpdateInventory();
                var screen = session.Run("click InventoryButton", "click InventorySlot/Button#1", "show");
                Assert.Contains("ItemName: " + texts["#COOKIE"], screen);
                Assert.Contains("ItemDescription: " + texts["#COOKIE_DESC"], screen);
                screen = session.Run("click ExitToHomeButton", "wait 1", "click RemoveButton", "wait 1", "show");
                Assert.Contains($"[CreateWorldButton: {texts["#CREATE_WORLD"]}]", screen);
                Assert.Contains($"ConfirmText: {texts["#DO_YOU_WANT_TO_DELETE"]} Isle ?", screen);
            }
        }

        /// <summary>
        /// Checks that every name and description key used by items and tutorial tasks exists in
        /// en, and that ru and es carry the same keys with no empty values. Task ids must be
        /// unique, every TaskType must appear, and HealthHungryInfo must have two description
        /// lines.
        /// </summary>
        [Fact]
        public void EveryKeyTheDataNamesIsInEveryLanguageAndTheTasksCoverEveryType()
        {
            Play.Start();
            var en = Texts("en");
            var keys = Assets.Items.SelectMany(i => new[] { i.Name, i.Description }).Concat(Assets.TutorialTasks.SelectMany(t => t.Description));
            Assert.All(keys, k => Assert.NotNull(en[k]));
            foreach (var language in new[] { "ru", "es" })
            {
                var texts = Texts(language);
                // The sorted key lists must be equal, so ru and es have exactly en's keys, no more
                // and no fewer.
                Assert.Equal(en.Properties().Select(p => p.Name).OrderBy(k => k), texts.Properties().Select(p => p.Name).OrderBy(k => k));
                Assert.All(texts.Properties(), p => Assert.False(string.IsNullOrEmpty((string)p.Value)));
            }

            var tasks = Assets.TutorialTasks;
            Assert.Equal(tasks.Count, tasks.Select(t => t.TaskId).Distinct().Count());
            Assert.Empty(Enum.GetValues<TaskType>().Except(tasks.Select(t => t.TaskType)));
            Assert.Equal(2, tasks.Single(t => t.TaskType == TaskType.HealthHungryInfo).Description.Count);
        }

        [Fact]
        public void ModelAdvancesInListOrderAndEndsAfterTheLast()
        {
            TutorialModel.TutorialTask Task(int id) => new TutorialModel.TutorialTask { TaskId = id, TaskType = TaskType.Movement, Description = new List<string> { "#TUTORIAL_MOVE" } };
            // Ids 5, 2 and 9 make the list order differ from the numeric order.
            var model = new TutorialModel(new List<TutorialModel.TutorialTask> { Task(5), Task(2), Task(9) });
            var loaded = 0;
            var ended = 0;
            model.OnNextTaskLoaded += () => loaded++;
            model.OnTutorialEnded += () => ended++;
            Assert.Equal(5, model.CurrentTask.TaskId);
            model.IsAdditionalActionCompleted = true;
            // NextTask moves to the next entry in the list (5 to 2, not to 9) and clears
            // IsAdditionalActionCompleted.
            model.NextTask();
            Assert.Equal(2, model.CurrentTask.TaskId);
            Assert.False(model.IsAdditionalActionCompleted);
            // LoadTask jumps to id 9, the last entry, so the following NextTask ends the tutorial:
            // IsCompleted turns true and CurrentTask becomes null.
            model.LoadTask(9);
            model.NextTask();
            Assert.True(model.IsCompleted);
            Assert.Null(model.CurrentTask);
            // Only the first NextTask raised OnNextTaskLoaded; LoadTask raised neither event, and
            // the final NextTask raised OnTutorialEnded instead.
            Assert.Equal((1, 1), (loaded, ended));

            // An id that is not in the list leaves no current task, and a NextTask from there
            // starts again at the first entry, 5.
            model.LoadTask(7);
            Assert.Null(model.CurrentTask);
            model.NextTask();
            Assert.Equal(5, model.CurrentTask.TaskId);
        }
    }
}
