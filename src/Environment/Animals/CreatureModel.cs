/*
 * Holds the behaviour states that AnimalMovementView switches between and the creature kinds that
 * loaders use to pick prefabs.
 */
namespace Fennolix.Environment.Animals
{
    public class CreatureModel
    {
        public enum BehaviourState
        {
            Neutral,
            Fear,
            Aggressive
        }
        
        public enum CreatureType
        {
            Fish,
            Pig,
            Duck,
            Zombie,
            Skeleton,
            Snake
        }
    }
}
