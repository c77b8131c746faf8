/*
 * Spawns each saved free-roaming creature under a new CreaturesInWorld object, using one of three
 * snake prefabs chosen at random for Snake records. Each view gets its record and the world
 * holder, is placed at the saved position and starts with movement disabled. Snake views remove
 * their record from the saved world when they die.
 */
using Fennolix.Environment.Animals;
using UnityEngine;
using Fennolix.SavingSystem.Repositories;
using Random = UnityEngine.Random;

namespace Fennolix.Environment.Common
{
    public class CreaturesInWorldLoader : MonoBehaviour
    {
        [SerializeField]
        private Transform _currentWorldHolder;
        
        [Header("Creatures")]
        [SerializeField]
        private SnakeView _orangeSnakeView;
        [SerializeField]
        private SnakeView _greenSnakeView;
        [SerializeField]
        private SnakeView _blueSnakeView;
        
        private CreaturesInWorldHolder _creaturesInWorldHolder;

        private GameObject _creaturesInWorldParent;

        public void Load(CreaturesInWorldHolder creaturesInWorldHolder)
        {
            _creaturesInWorldHolder = creaturesInWorldHolder;

            _creaturesInWorldParent = new GameObject("CreaturesInWorld");
            _creaturesInWorldParent.transform.parent = _currentWorldHolder;
            
            foreach (var creature in _creaturesInWorldHolder.CreaturesInWorld)
            {
                Debug.Log("Loaded creature!");
                CreatureView view = null;
                
                // Snake is the only type this switch spawns.
                switch (creature.CreatureType)
                {
                    case CreatureModel.CreatureType.Snake:
                        view = Instantiate(GetRandomSnakeModel(), _creaturesInWorldParent.transform);
                        break;
                }
                
                view.CurrentWorldHolder = _currentWorldHolder;
                view.CreatureInWorld = creature;
                view.transform.position = creature.Position;
                // The movement view stays disabled until Enable is called elsewhere.
                view.GetComponent<AnimalMovementView>().Disable();
            }
        }

        /// <summary>
        /// Integer Range(1, 100) returns 1 to 99: values 1 to 32 give orange (32 values), 33 to 65
        /// give green (33 values) and 66 to 99 give blue (34 values). Example: a roll of 50 gives
        /// green.
        /// </summary>
        private SnakeView GetRandomSnakeModel()
        {
            var random = Random.Range(1, 100);
            
            if (random < 33)
            {
                return _orangeSnakeView;
            }
            else if (random < 66)
            {
                return _greenSnakeView;
            }
            
            return _blueSnakeView;
        }
    }
}
