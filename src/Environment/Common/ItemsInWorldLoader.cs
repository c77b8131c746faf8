/*
 * Tracks the loose item objects in the world and rebuilds them from save data. Load creates a new
 * "ItemsInWorld" parent under the world holder and spawns one object per saved ItemInWorld. It
 * also subscribes to the current world's OnItemAdded, so items announced through that event are
 * tracked too. GetItemsInWorld turns the tracked objects back into save records with their current
 * pose. The tracked list is created in Awake, so Load and Reset must run after it.
 */
using System.Collections.Generic;
using UnityEngine;
using Fennolix.InventorySystem;
using Fennolix.SavingSystem.Repositories;

namespace Fennolix.Environment.Common
{
	public class ItemsInWorldLoader : MonoBehaviour
	{
		[SerializeField]
		private Transform _currentWorldHolder;
		[Header("Inventory")]
		[SerializeField] 
		private InventoryPanelView _inventory;

		private ItemsInWorldHolder _itemsInWorldHolder;
		private GameObject _itemsInWorldParent; 
		/// <summary>
		/// Every object that GetItemsInWorld reports on; destroyed entries stay in it until Reset.
		/// </summary>
		private List<ItemObjectView> _itemsObjectView;
		
		private void Awake()
		{
			_itemsObjectView = new List<ItemObjectView>();
		}

		public void Reset()
		{
			_itemsObjectView.Clear();
		}

		void HandleItemAdded(ItemObjectView itemObjectView)
		{
			_itemsObjectView.Add(itemObjectView);
		}

		public List<ItemInWorld> GetItemsInWorld()
		{
			List<ItemInWorld> items = new List<ItemInWorld>();
			foreach(ItemObjectView itemObjectView in _itemsObjectView)
			{
				// Destroyed Unity objects compare equal to null, so destroyed items are skipped
				// rather than saved.
				if (itemObjectView==null) {
					continue;
				}
				items.Add(new ItemInWorld() {
					ItemId = itemObjectView.ItemId,
					Position = itemObjectView.transform.position,
					Rotation = itemObjectView.transform.rotation.eulerAngles,
					UniqueCode = itemObjectView.UniqueCode,
					Durability = itemObjectView.Durability
				});
			}

			return items;
		}
		
		public void Load(ItemsInWorldHolder itemsInWorldHolder)
		{
			// Removing before adding keeps a single subscription when Load runs more than once.
			WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.OnItemAdded -= HandleItemAdded;
			WorldSaveRepository.GetCurrentWorld().ItemsInWorldHolder.OnItemAdded += HandleItemAdded;
			_itemsInWorldHolder = itemsInWorldHolder;
			_itemsInWorldParent = new GameObject("ItemsInWorld");
			_itemsInWorldParent.transform.parent = _currentWorldHolder;
			
			foreach (ItemInWorld itemInWorld in _itemsInWorldHolder.ItemsInWorld)
			{
				Debug.Log("Item id: " + itemInWorld.ItemId);
				var itemObject = Instantiate(_inventory.GetItem(itemInWorld.ItemId).ItemObject, _itemsInWorldParent.transform);
				itemObject.transform.position = itemInWorld.Position;
				itemObject.transform.rotation = Quaternion.Euler(itemInWorld.Rotation.x,
					itemInWorld.Rotation.y, itemInWorld.Rotation.z);
				itemObject.UniqueCode = itemInWorld.UniqueCode;
				itemObject.Durability = itemInWorld.Durability;
				// Restored items are made kinematic, so physics does not move them from their
				// saved position.
				itemObject.GetComponent<Rigidbody>().isKinematic = true;
				_itemsObjectView.Add(itemObject);
			}
		}
	}
}
