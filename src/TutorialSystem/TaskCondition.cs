/*
 * Progress of one tutorial goal: items counted so far against the required count.
 */
namespace Fennolix.TutorialSystem
{
    public class TaskCondition
    {
        public int CurrentCount;
        public int ConditionCount;
    }
}
