/*
 * Scene object for one clod. Mining lowers its HP; at zero it spawns the drop prefab at its own
 * pose, removes the clod from its deposit and destroys itself.
 */
using UnityEngine;

namespace Fennolix.Environment.DepositData
{
	public class ClodView : MonoBehaviour
	{
		public const string Tag = "Clod";

		[SerializeField] 
		private ClodContentView _clodContentPrefab;
		public Clod Clod;
		public Deposit Deposit;

		public void Mine(int damage)
		{
			Clod.HP = (Clod.HP - damage) > 0 ? (Clod.HP - damage) : 0;
			if (Clod.HP == 0)
			{
				var clodContentView = Instantiate(_clodContentPrefab);
				clodContentView.transform.position = transform.position;
				clodContentView.transform.rotation = transform.rotation;
				// The drop amount comes from Size, since HP is already zero here.
				clodContentView.ShowDrop(Clod.Size);
				Deposit.Clods.Remove(Clod);
				Destroy(gameObject);
			}
		}
	}
}
