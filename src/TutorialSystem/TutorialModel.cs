/*
 * Holds the ordered tutorial tasks, the current task and per-task flags. NextTask advances by list
 * position and announces either the next task or the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fennolix.TutorialSystem
{
    public class TutorialModel
    {
        public TutorialTask CurrentTask;
        public bool IsCompleted;
        public bool IsAdditionalActionCompleted;
        public bool IsTaskConditionsPanelShowing;

        private List<TutorialTask> _tasks;

        public event Action OnTutorialEnded;
        public event Action OnNextTaskLoaded;

        public TutorialModel(List<TutorialTask> tasks)
        {
            SetTasks(tasks);
        }

        public void SetTasks(List<TutorialTask> tasks)
        {
            _tasks = tasks;
            // An empty list throws here. The flags are not reset, unlike in LoadTask.
            CurrentTask = _tasks[0];
        }

        public void LoadTask(int id)
        {
            // FirstOrDefault takes the first task with a matching id, or null if none matches.
            CurrentTask = _tasks.FirstOrDefault(x => x.TaskId == id);
            IsCompleted = IsAdditionalActionCompleted = IsTaskConditionsPanelShowing = false;
        }

        public void NextTask()
        {
            // IndexOf returns -1 when CurrentTask is null or not in the list, which moves to the
            // first task. With 19 tasks, index 18 ends the tutorial and index 17 loads the task at
            // index 18.
            var currentTaskIndex = _tasks.IndexOf(CurrentTask);
            Debug.Log("NextTask: " + currentTaskIndex);
            if (_tasks.Count - 1 <= currentTaskIndex)
            {
                // State changes before the event fires, so handlers see CurrentTask as null and
                // IsCompleted as true.
                IsCompleted = true;
                CurrentTask = null;
                OnTutorialEnded?.Invoke();
                return;
            }

            // IsTaskConditionsPanelShowing carries over to the next task; only LoadTask clears it.
            IsAdditionalActionCompleted = false;
            CurrentTask = _tasks[currentTaskIndex + 1];
            OnNextTaskLoaded?.Invoke();
        }

        [System.Serializable]
        public class TutorialTask
        {
            public string TaskName;
            public int TaskId;
            public List<string> Description;
            public TaskType TaskType;
        }

        public enum TaskType
        {
            Movement,
            Rotation,
            TouchCookie,
            HealthHungryInfo,
            OpenInventory,
            PressCookieItemSlot,
            PressUseButton,
            CloseInventory,
            CollectFungusAndBerries,
            PressBerriesItemSlot,
            CollectStoneAndWoodenLog,
            OpenCraftTab,
            PressWoodenStick,
            PressCraftButton,
            OpenImplementsTab,
            PressAxeItemSlot,
            OpenInventoryTab,
            PressEquipButton,
            PressAxeItemSlotFromInventory
        }

        public class TutorialTaskLoadEventArgs : EventArgs
        {
            public int TaskId;
        }
    }
}
