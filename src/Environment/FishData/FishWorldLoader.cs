/*
 * Creates fish in the scene from save data. Load and IncreasePopulation each make a "Fishes"
 * parent under the world holder and spawn one prefab per fish, chosen by VisualType. Each fish
 * gets its home set, its movement disabled and OnCatched wired, so a caught fish is removed from
 * the current world's list. IncreasePopulation also generates new fish and adds them to that list.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.SavingSystem.Repositories;
using Fennolix.Tools;

namespace Fennolix.Environment.FishData
{
	public class FishWorldLoader : MonoBehaviour
	{
		[SerializeField]
		private Transform _currentWorldHolder;
		[SerializeField]
		private FishView _goldenFishView;
		[SerializeField]
		private FishView _amphiFishView;
		
		public void Load(List<Fish> fishes)
		{
			var fishesGO = new GameObject("Fishes");
			fishesGO.transform.parent = _currentWorldHolder;
			foreach (Fish fish in fishes)
			{
				FishView fishView = null;
				switch (fish.VisualType)
				{
					case Fish.FishVisualType.Golden:
						fishView = Instantiate(_goldenFishView, fishesGO.transform);
						break;
					case Fish.FishVisualType.Amphi:
						fishView = Instantiate(_amphiFishView, fishesGO.transform);
						break;
				}

				var fishMovementView = fishView.GetComponent<FishMovementView>();
				fishMovementView.SetInitPos(fish.Position);
				fishView.transform.position = fish.Position;
				fishView.Fish = fish;
				// Movement starts disabled and runs only once something calls Enable on it.
				fishMovementView.Disable();
				fishView.OnCatched += HandleCatched;
			}
		}

		void HandleCatched(Fish fish)
		{
			// Removal works by reference, so it only affects Fish objects that are in the current
			// world's list.
			WorldSaveRepository.GetCurrentWorld().Fishes.Remove(fish);
		}

		public void IncreasePopulation()
		{
			Debug.Log("Increase population");
			var fishes = FishPlaceGenerator.Generate(WorldSaveRepository.GetSize(), 5);
			var fishesGO = new GameObject("Fishes");
			fishesGO.transform.parent = _currentWorldHolder;
			foreach (Fish fish in fishes)
			{
				FishView fishView = null;
				switch (fish.VisualType)
				{
					case Fish.FishVisualType.Golden:
						fishView = Instantiate(_goldenFishView, fishesGO.transform);
						break;
					case Fish.FishVisualType.Amphi:
						fishView = Instantiate(_amphiFishView, fishesGO.transform);
						break;
				}
				
				var fishMovementView = fishView.GetComponent<FishMovementView>();
				fishMovementView.SetInitPos(fish.Position);
				fishView.transform.position = fish.Position;
				fishView.Fish = fish;
				// New fish join the saved list here; Load does not add to this list.
				WorldSaveRepository.GetCurrentWorld().Fishes.Add(fish);
				fishMovementView.Disable();
				fishView.OnCatched += HandleCatched;
				Debug.Log("INSTANTIATE: " + fishView.name);
			}
		}
	}
}
