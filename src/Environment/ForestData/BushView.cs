/*
 * Scene object for one bush. Chop lowers HP; the first time HP reaches zero, the bush gets a
 * falling rigidbody. Three seconds later it spawns the drop prefab at its pose, removes the bush
 * from its forest and destroys itself.
 */
using System;
using UniRx;
using UnityEngine;
using Fennolix.SavingSystem.Repositories;
using Random = UnityEngine.Random;

namespace Fennolix.Environment.ForestData
{
	public class BushView : MonoBehaviour
	{
		public const string Tag = "Bush";

		[SerializeField]
		private TreeContentView _bushContentPrefab;
		
		public int BerriesId;
		public Bush Bush;
		public GameObject Berries;
		public Forest Forest;
		public Transform CurrentWorldHolder;
		public bool IsChopped;
		[SerializeField] 
		private int _minCount = 1;
		[SerializeField]
		private int _maxCount = 5;
		
		public void UpdateView()
		{
			Berries.SetActive(Bush.HasBerries);
		}

		public void Chop(int damage)
		{
			Bush.HP = (Bush.HP - damage) > 0 ? (Bush.HP - damage) : 0;
			// IsChopped stops further hits during the three-second fall from starting a second
			// timer.
			if (Bush.HP == 0 && !IsChopped)
			{
				IsChopped = true;
				var rb = gameObject.AddComponent<Rigidbody>();
				rb.useGravity = true;
				rb.AddForce(transform.forward * 1.5f, ForceMode.Force);
				
				Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(l =>
				{
					var treeContentView = Instantiate(_bushContentPrefab);
					treeContentView.transform.parent = CurrentWorldHolder;
					treeContentView.transform.position = transform.position;
					treeContentView.transform.rotation = transform.rotation;
					treeContentView.ShowDrop(Random.Range(1, 100), _minCount, _maxCount);
					Forest.Bushes.Remove(Bush);
					Destroy(gameObject);
				}).AddTo(this);
			}
		}
	}
}
