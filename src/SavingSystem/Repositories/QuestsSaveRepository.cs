/*
 * Static accessors for the tutorial flag and current tutorial task id in the current world's quest
 * data, reached through WorldSaveRepository.GetCurrentWorld, so CurrentWorld must be set first.
 * Worlds made by the worlds screen start at task id 0 with the tutorial flag chosen in its popup.
 */
namespace Fennolix.SavingSystem.Repositories
{
    public static class QuestsSaveRepository
    {
        public static bool IsTutorial()
        {
            return WorldSaveRepository.GetCurrentWorld().WorldQuestsData.IsTutorial;
        }

        public static void EnableTutorial()
        {
            WorldSaveRepository.GetCurrentWorld().WorldQuestsData.IsTutorial = true;
        }

        public static void DisableTutorial()
        {
            WorldSaveRepository.GetCurrentWorld().WorldQuestsData.IsTutorial = false;
        }

        public static void SetTutorialTaskId(int taskId)
        {
            WorldSaveRepository.GetCurrentWorld().WorldQuestsData.CurrentTutorialTaskId = taskId;
        }

        public static int? GetTutorialTaskId()
        {
            return WorldSaveRepository.GetCurrentWorld().WorldQuestsData.CurrentTutorialTaskId;
        }
    }
}
