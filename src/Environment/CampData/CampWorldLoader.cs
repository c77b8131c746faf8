/*
 * Turns saved Camp data into scene objects. It creates a root object at the camp position, a
 * campfire, one monster per saved creature, and the optional cauldron and anvil, all under that
 * root. Each monster is linked back to the Camp and its CreatureInWorld record so its Death can
 * remove the record, gets the campfire as its home, and starts disabled. IncreaseCampNumber
 * generates a new camp for the world's size, loads it, then appends it to the current world's camp
 * list.
 */
using System;
using Fennolix.Environment.Animals;
using Fennolix.Environment.Monsters;
using Fennolix.SavingSystem.Repositories;
using Fennolix.Tools;
using UnityEngine;

namespace Fennolix.Environment.CampData
{
    public class CampWorldLoader : MonoBehaviour
    {
        [SerializeField]
        private Transform _currentWorldHolder;
        
        [Header("Devices")]
        [SerializeField] 
        private GameObject _campfireView;
        
        [SerializeField] 
        private GameObject _cauldronView;
        
        [SerializeField] 
        private GameObject _anvilView;
        
        [Header("Monsters")]
        [SerializeField]
        private MonsterView _zombieView;

        [SerializeField]
        private MonsterView _skeletonView;
        
        public void Load(Camp camp)
        {
            var rootCamp = new GameObject("Camp");
            rootCamp.transform.parent = _currentWorldHolder;
            rootCamp.transform.position = camp.Position;
            
            // Campfire must be set. The cauldron and anvil below are optional.
            var campfire = Instantiate(_campfireView, rootCamp.transform);
            // Device and creature positions are set as world positions after parenting, so they
            // are not offsets from the camp root.
            campfire.transform.position = camp.Campfire.Position;

            foreach (var creature in camp.Creatures)
            {
                CreatureView creatureView = null;
                
                // Camp records are expected to be Zombie or Skeleton, the only types this switch
                // spawns.
                switch (creature.CreatureType)
                {
                    case CreatureModel.CreatureType.Zombie:
                        creatureView = Instantiate(_zombieView, rootCamp.transform);
                        break;
                    
                    case CreatureModel.CreatureType.Skeleton:
                        creatureView = Instantiate(_skeletonView, rootCamp.transform);
                        break;
                }
                
                creatureView.CurrentWorldHolder = _currentWorldHolder;
                creatureView.Camp = camp;
                creatureView.CreatureInWorld = creature;
                creatureView.transform.position = creature.Position;
                
                AnimalMovementView movementView = creatureView.GetComponent<AnimalMovementView>();
                // The campfire becomes the wander anchor, so a monster 30 or more units from it
                // turns back toward it.
                movementView.SetHomeTarget(campfire.transform);
                // With a kinematic body and stopped updates, the monster stays still until Enable
                // is called.
                movementView.Disable();
            }

            if (camp.Cauldron != null)
            {
                var cauldron = Instantiate(_cauldronView, rootCamp.transform);
                cauldron.transform.position = camp.Cauldron.Position;
            }
            
            if (camp.Anvil != null)
            {
                var anvil = Instantiate(_anvilView, rootCamp.transform);
                anvil.transform.position = camp.Anvil.Position;
            }
        }
        
        public void IncreaseCampNumber()
        {
            var random = UnityEngine.Random.Range(1, 100);

            if (random <= 100)
            {
                // The new camp is placed in the scene before it is recorded in the saved world.
                var camp = CampGenerator.Generate(WorldSaveRepository.GetSize());
                Load(camp);
                WorldSaveRepository.GetCurrentWorld().Camps.Add(camp);
                Debug.Log("INSTANTIATE: CAMP");
            }
        }
    }
}
