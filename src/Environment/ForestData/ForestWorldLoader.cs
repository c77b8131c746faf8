/*
 * Builds forests in the scene and grows them over time. Load makes a ForestView at the forest's
 * position under the world holder and spawns each tree, fungus, bush and animal as its child. Each
 * child view gets the forest and world holder it needs to act on later. Every loaded view is kept
 * in a list: GetForests returns their Forest data for saving, and Reset empties the list.
 * IncreaseForests runs five rounds, each picking a random loaded forest and trying to add a tree
 * plus, by chance, an animal, bush and fungus, to both the data and the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fennolix.Environment.Animals;
using Fennolix.SavingSystem.Repositories;
using Fennolix.Tools;

namespace Fennolix.Environment.ForestData
{
	public class ForestWorldLoader : MonoBehaviour
	{
		[Header("Current world holder")]
		[SerializeField]
		private Transform _currentWorldHolder;
		[SerializeField]
		private ForestView _forestView;
		[Header("Trees")]
		[SerializeField]
		private TreeView _pine;
		[SerializeField] 
		private TreeView _acaciaFirst;
		[SerializeField]
		private TreeView _acaciaSecond;
		[SerializeField]
		private TreeView _stump;
		[Header("Bushes")]
		[SerializeField]
		private BushView _bush_v4;
		[Header("Funguses")]
		[SerializeField]
		private FungusView _whiteFungusView;
		[Header("Animals")]
		[SerializeField] 
		private PigView _pigView;
		[SerializeField]
		private DuckView _duckView;

		/// <summary>
		/// Loaded forests in load order. IncreaseForests picks from here, so it needs at least one.
		/// </summary>
		List<ForestView> _forests = new List<ForestView>();
		
		public List<Forest> GetForests()
		{
			// Returns the same Forest objects the views use, so removals made by bush and fungus
			// views show up in what gets saved.
			return _forests.Select(x => x.Forest).ToList();
		}

		public void Reset()
		{
			// Only forgets the views; their scene objects are not destroyed here.
			_forests.Clear();
		}
		
		public void Load(Forest forest)
		{
			var forestView = Instantiate(_forestView);
			forestView.transform.parent = _currentWorldHolder;
			forestView.Forest = forest;
			forestView.transform.position = forest.Position;
			foreach (Tree tree in forest.Trees)
			{
				TreeView treeView = null;
				switch(tree.VisualType)
				{
					case Tree.TreeVisualType.Pine:
						treeView = Instantiate(_pine, forestView.transform);
						break;
					case Tree.TreeVisualType.AcaciaFirst:
						treeView = Instantiate(_acaciaFirst, forestView.transform);
						break;
					case Tree.TreeVisualType.AcaciaSecond:
						treeView = Instantiate(_acaciaSecond, forestView.transform);
						break;
					case Tree.TreeVisualType.Stump:
						treeView = Instantiate(_stump, forestView.transform);
						break;
				}

				treeView.CurrentWorldHolder = _currentWorldHolder;
				treeView.Tree = tree;
				treeView.Forest = forest;
				treeView.transform.position = tree.Position;
				// Scale is 0.5 + Size/80, so size 20 gives 0.75 and 40 gives 1.0.
				treeView.transform.localScale = new Vector3(0.5f + tree.Size/80f, 0.5f + tree.Size/80f, 0.5f + tree.Size/80f);
			}
			
			foreach (Fungus fungus in forest.Funguses)
			{
				FungusView fungusView = null; 
				// Only White has a prefab, so funguses loaded here must be White.
				switch (fungus.Type)
				{
					case Fungus.FungusType.White:
						fungusView = Instantiate(_whiteFungusView, forestView.transform);
						break;
				}
				fungusView.transform.position = fungus.Position;
				// A joint fungus is kinematic and stays in place; other funguses are left to
				// physics.
				fungusView.Rigidbody.isKinematic = fungus.IsJoint;
				fungusView.Fungus = fungus;
				fungusView.Forest = forest;
			}
			
			foreach (Bush bush in forest.Bushes)
			{
				BushView bushView = Instantiate(_bush_v4, forestView.transform);

				bushView.CurrentWorldHolder = _currentWorldHolder;
				bushView.Bush = bush;
				bushView.Forest = forest;
				bushView.transform.position = bush.Position;
				// Berries are shown from HasBerries, the same rule BushView.UpdateView applies.
				bushView.Berries.SetActive(bush.HasBerries);
			}
			
			foreach (CreatureInWorld animal in forest.Animals)
			{
				CreatureView animalView = null; 
				// Fish creates no view here, so forest animals need to be Pig or Duck.
				switch (animal.CreatureType)
				{
					case CreatureModel.CreatureType.Fish:
						break;
					case CreatureModel.CreatureType.Pig:
						animalView = Instantiate(_pigView, forestView.transform);
						break;
					case CreatureModel.CreatureType.Duck:
						animalView = Instantiate(_duckView, forestView.transform);
						break;
				}
				animalView.CurrentWorldHolder = _currentWorldHolder;
				animalView.Forest = forest;
				animalView.CreatureInWorld = animal;
				animalView.transform.position = animal.Position;
				// Animals start with their movement disabled, like fish.
				animalView.GetComponent<AnimalMovementView>().Disable();
			}
			
			_forests.Add(forestView);
		}

		public void IncreaseForests()
		{
			for (int i = 0; i < 5; i++)
			{
				// The integer Random.Range excludes its top value, so any loaded forest can be
				// picked, and the same one may be picked in several rounds.
				var forestView = _forests[Random.Range(0, _forests.Count)];
				
				// A null result places no tree this round, but the other steps still run.
				var tree = ForestGenerator.AddTree(forestView.Forest, forestView.Forest.Size);
				if (tree != null)
				{
					TreeView treeView = null;
					switch (tree.VisualType)
					{
						case Tree.TreeVisualType.Pine:
							treeView = Instantiate(_pine, forestView.transform);
							break;
						case Tree.TreeVisualType.AcaciaFirst:
							treeView = Instantiate(_acaciaFirst, forestView.transform);
							break;
						case Tree.TreeVisualType.AcaciaSecond:
							treeView = Instantiate(_acaciaSecond, forestView.transform);
							break;
						case Tree.TreeVisualType.Stump:
							treeView = Instantiate(_stump, forestView.transform);
							break;
					}
					
					// The tree joins the forest's data so it is saved with the forest.
					forestView.Forest.Trees.Add(tree);
					treeView.CurrentWorldHolder = _currentWorldHolder;
					treeView.Tree = tree;
					treeView.Forest = forestView.Forest;
					treeView.transform.position = tree.Position;
					treeView.transform.localScale = new Vector3(0.5f + tree.Size/80f, 0.5f + tree.Size/80f, 0.5f + tree.Size/80f);
					Debug.Log("INSTANTIATE: " + treeView.name);
				}
				
				// 5 of 99 rolls add an animal; a null result skips the rest of this round.
				if( Random.Range(1, 100) <= ForestGenerator.AnimalChance)
				{
					var animalInWorld = ForestGenerator.AddAnimal(forestView.Forest, forestView.Forest.Size);
					if (animalInWorld == null)
					{
						continue;
					}

					CreatureView animalView = null; 
					switch (animalInWorld.CreatureType)
					{
						case CreatureModel.CreatureType.Fish:
							break;
						case CreatureModel.CreatureType.Pig:
							animalView = Instantiate(_pigView, forestView.transform);
							break;
						case CreatureModel.CreatureType.Duck:
							animalView = Instantiate(_duckView, forestView.transform);
							break;
					}

					// Data and scene both change here, so the save and the scene stay matched.
					forestView.Forest.Animals.Add(animalInWorld);
					animalView.Forest = forestView.Forest;
					animalView.CurrentWorldHolder = _currentWorldHolder;
					animalView.CreatureInWorld = animalInWorld;
					animalView.transform.position = animalInWorld.Position;
					animalView.GetComponent<AnimalMovementView>().Disable();
					Debug.Log("INSTANTIATE: " + animalView.name);
				}
				
				// 20 of 99 rolls add a bush; a null bush skips the rest of this round.
				if( Random.Range(1, 100) <= ForestGenerator.BushEvolutionAppearChance)
				{
					var bush = ForestGenerator.AddBush(forestView.Forest, forestView.Forest.Size);
					if (bush == null)
					{
						continue;
					}
	
					BushView bushView = Instantiate(_bush_v4, forestView.transform);
					forestView.Forest.Bushes.Add(bush);
					bushView.Bush = bush;
					bushView.Forest = forestView.Forest;
					bushView.CurrentWorldHolder = _currentWorldHolder;
					bushView.transform.position = bush.Position;
					bushView.Berries.SetActive(bush.HasBerries);
					Debug.Log("INSTANTIATE: " + bushView.name);
				}
				
				// A fungus appears on FungusEvolutionAppearChance of 99 rolls. As this is the last
				// step, a null fungus simply ends the round.
				if( Random.Range(1, 100) <= ForestGenerator.FungusEvolutionAppearChance)
				{
					var fungus = ForestGenerator.AddFungus(forestView.Forest, forestView.Forest.Size);
					if (fungus == null)
					{
						continue;
					}
					FungusView fungusView = null; 
					switch (fungus.Type)
					{
						case Fungus.FungusType.White:
							fungusView = Instantiate(_whiteFungusView, forestView.transform);
							break;
					}
					fungusView.transform.position = fungus.Position;
					fungusView.Rigidbody.isKinematic = fungus.IsJoint;
					forestView.Forest.Funguses.Add(fungus);
					fungusView.Fungus = fungus;
					fungusView.Forest = forestView.Forest;
					Debug.Log("INSTANTIATE: " + fungusView.name);
				}
			}
		}
	}
}
