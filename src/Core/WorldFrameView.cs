/*
 * Gathers the world-side parts: the landscape generator, day/night cycle, the loaders for each
 * kind of world content, and the particle pool. Init relays the generator's progress and finish
 * events. It also hooks each new day to refill wells, grow forests, increase fish populations and
 * camps, and advance the world's Day counter. The Load methods hand saved data to the matching
 * loader. SaveCurrentWorld copies time of day, items in the world and forests back into the
 * current world record. It then destroys everything under the world holder and resets the item and
 * forest loaders.
 */
namespace Fennolix.Core
{
    using System;
    using Environment.Common;
    using UnityEngine;
    using Tools;
    using SavingSystem.Repositories;
    using Environment.ForestData;
    using Environment.DepositData;
    using System.Collections.Generic;
    using Environment.WellData;
    using Environment.FishData;
    using Environment.CampData;
    using SavingSystem;

    public class WorldFrameView : MonoBehaviour
    {
        public event EventHandler<LandscapeGenerator.LandscapeGeneratorEventArgs> OnPercentCompleted;

        public event EventHandler<LandscapeGenerator.LandscapeGeneratorEndEventArgs> OnGeneratingFinished;

        [SerializeField]
        private Transform _currentWorldHolder;
        [SerializeField]
        private DayNight _dayNight;
        [SerializeField]
        private WorldEvolution _worldEvolution;
        [SerializeField]
        private LandscapeGenerator _landscapeGenerator;
        [SerializeField]
        private ForestWorldLoader _forestWorldLoader;
        [SerializeField]
        private DepositWorldLoader _depositWorldLoader;
        [SerializeField]
        private WellWorldLoader _wellWorldLoader;
        [SerializeField]
        private FishWorldLoader _fishWorldLoader;
        [SerializeField]
	    private CampWorldLoader _campWorldLoader;
        [SerializeField]
        private ItemsInWorldLoader _itemsInWorldLoader;
        [SerializeField]
        private ConstructionsInWorldLoader _constructionsInWorldLoader;
        [SerializeField]
        private CreaturesInWorldLoader _creaturesInWorldLoader;
        [SerializeField]
        private ParticlesPoolView _particlesPoolView;

        /// <summary>
        /// Call this before GenerateLandscape, or the progress and finish events raised by the
        /// generator will not be relayed.
        /// </summary>
        public void Init()
        {
            this._landscapeGenerator.OnPercentCompleted += (sender, e) => this.OnPercentCompleted?.Invoke(sender, e);
            this._landscapeGenerator.OnGenerateFinished += (sender, e) =>
            {
		        this.OnGeneratingFinished?.Invoke(sender, e);
            };

           // When no DayNight is assigned, the method returns after wiring the generator events,
           // so no daily growth is hooked up.
           if (this._dayNight == null) { return; }
                // Runs once for each new day raised by the DayNight component. Wells, forests,
                // fish and camps all grow before the Day counter is advanced.
                this._dayNight.OnNextDayStarted += (sender, e) =>
                {
                    Debug.Log(" world size is " + WorldSaveRepository.GetSize());
                    Debug.Log(" _dayNight.OnNextDayStarted");
                    this._wellWorldLoader.FillWells();
                    this._forestWorldLoader.IncreaseForests();
                    this._fishWorldLoader.IncreasePopulation();
                    this._campWorldLoader.IncreaseCampNumber();
                    // Changes only the in-memory current world record. CoreGameView writes that
                    // record to file when leaving to the menu.
                    WorldSaveRepository.GetCurrentWorld().Day++;
                };
        }

        public void PlayParticleEffect(ParticlesPoolView.EffectType type, Vector3 position)
        {
            _particlesPoolView.PlayEffect(type, position);
        }

        /// <summary>
        /// The time of day, items and forests are read from the live components before anything is
        /// destroyed. The later destroy and reset would otherwise leave nothing to save.
        /// </summary>
        public void SaveCurrentWorld()
        {
            // save time of day
            WorldSaveRepository.GetCurrentWorld().CurrentTimeOfDay = this._dayNight.currentTimeOfDay;

            // save items in world
            WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.ItemsInWorld = this._itemsInWorldLoader.GetItemsInWorld();
            Debug.Log("FORESTS: " + _forestWorldLoader.GetForests().Count);
            WorldSaveRepository.GetCurrentWorld().Forests = this._forestWorldLoader.GetForests();
            // destroy all gameobjects from world
            foreach (Transform child in this._currentWorldHolder)
            {
                Destroy(child.gameObject);
            }

            // The item and forest loaders are cleared so that loading another world does not mix
            // in entries from this one.
            this._itemsInWorldLoader.Reset();
            this._forestWorldLoader.Reset();
        }

        public float[,] GetHeights(int size)
        {
            return this._landscapeGenerator.GetHeights(size);
        }

        public void SetDetailsDistance(int distance)
        {
            this._landscapeGenerator.SetDetailsDistance(distance);
        }

        public void SetHeights(float[,] heights)
        {
            this._landscapeGenerator.SetHeights(heights);
        }

        public void SetAlphamaps(float[,,] alphamaps)
        {
            this._landscapeGenerator.SetAlphamaps(alphamaps);
        }

        /// <summary>
        /// Completion is reported through the generator's events, which Init relays as
        /// OnPercentCompleted and OnGeneratingFinished.
        /// </summary>
        public void GenerateLandscape()
        {
            this._landscapeGenerator.Generate();
        }

        public void LoadTimeOfDay(float timeOfDay)
        {
            this._dayNight.currentTimeOfDay = timeOfDay;
        }

        /// <summary>
        /// Calls the forest loader once per forest, so an empty list loads nothing. A null list
        /// throws at the foreach.
        /// </summary>
        public void LoadForests(List<Forest> forests)
        {
            foreach (var forest in forests)
            {
                this._forestWorldLoader.Load(forest);
            }
        }

        public void LoadCamps(List<Camp> camps)
        {
            foreach (var camp in camps)
            {
                this._campWorldLoader.Load(camp);
            }
        }

        public void LoadDeposits(List<Deposit> deposits)
        {
            foreach (var deposit in deposits)
            {
                this._depositWorldLoader.Load(deposit);
            }
        }

        public void LoadConstructionsInWorld(ConstructionsInWorldHolder constructionsInWorldHolder)
        {
            _constructionsInWorldLoader.Load(constructionsInWorldHolder);
        }

        public void LoadWells(List<Well> wells)
        {
            foreach (var well in wells)
            {
                this._wellWorldLoader.Load(well);
            }
        }

        /// <summary>
        /// Unlike forests, deposits, wells and camps, the whole fish list goes to the loader in a
        /// single call.
        /// </summary>
        public void LoadFishes(List<Fish> fishes)
        {
            this._fishWorldLoader.Load(fishes);
        }

        public void LoadItemsInWorld(ItemsInWorldHolder itemsInWorld)
        {
            _itemsInWorldLoader.Load(itemsInWorld);
        }

        public void LoadCreaturesInWorld(CreaturesInWorldHolder creaturesInWorld)
        {
            _creaturesInWorldLoader.Load(creaturesInWorld);
        }
    }
}
