/*
 * Trigger volume that enables a creature's movement when it enters and disables it when it leaves.
 * Fish use FishMovementView; pigs, ducks, zombies, skeletons and snakes use AnimalMovementView;
 * other creature types are left as they are.
 */
namespace Fennolix.Environment.Player
{
    using Animals;
    using FishData;
    using UnityEngine;

    public class PlayableAreaView : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            // Only colliders with the creature tag are handled, and each must also carry a
            // CreatureView and the matching movement component, or the calls below throw.
            if (other.tag == CreatureView.Tag)
            {
                var creature = other.GetComponent<CreatureView>();

                switch (creature.CreatureType)
                {
                    case CreatureModel.CreatureType.Fish:
                        other.GetComponent<FishMovementView>().Enable();
                        break;
                    case CreatureModel.CreatureType.Pig:
                    case CreatureModel.CreatureType.Duck:
                    case CreatureModel.CreatureType.Zombie:
                    case CreatureModel.CreatureType.Skeleton:
                    case CreatureModel.CreatureType.Snake:
                        other.GetComponent<AnimalMovementView>().Enable();
                        break;
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Exit mirrors entry type by type, so each movement component enabled above is
            // disabled again.
            if (other.tag == CreatureView.Tag)
            {
                var creature = other.GetComponent<CreatureView>();

                switch (creature.CreatureType)
                {
                    case CreatureModel.CreatureType.Fish:
                        other.GetComponent<FishMovementView>().Disable();
                        break;
                    case CreatureModel.CreatureType.Pig:
                    case CreatureModel.CreatureType.Duck:
                    case CreatureModel.CreatureType.Zombie:
                    case CreatureModel.CreatureType.Skeleton:
                    case CreatureModel.CreatureType.Snake:
                        other.GetComponent<AnimalMovementView>().Disable();
                        break;
                }
            }
        }
    }
}
