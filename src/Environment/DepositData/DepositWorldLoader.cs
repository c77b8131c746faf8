/*
 * Builds a deposit in the scene. It makes a "Deposit" object under the world holder, then one clod
 * view per saved clod, chosen by VisualType. Each view is linked back to its clod and deposit so
 * mining can remove it.
 */
using UnityEngine;

namespace Fennolix.Environment.DepositData
{
	public class DepositWorldLoader : MonoBehaviour
	{
		[SerializeField]
		private Transform _currentWorldHolder;
		[SerializeField]
		private ClodView _clodRockVisualType1;
		[SerializeField]
		private ClodView _clodRockVisualType2;
		[SerializeField]
		private ClodView _clodRockVisualType3;
		
		public void Load(Deposit deposit)
		{
			var depositGO = new GameObject("Deposit");
			depositGO.transform.parent = _currentWorldHolder;
			depositGO.transform.position = deposit.Position;
			foreach (Clod clod in deposit.Clods)
			{
				ClodView clodView = null;
				switch (clod.VisualType)
				{
					case Clod.ClodVisualType.First:
						clodView = Instantiate(_clodRockVisualType1, depositGO.transform);
						break;
					case Clod.ClodVisualType.Second:
						clodView = Instantiate(_clodRockVisualType2, depositGO.transform);
						break;
					case Clod.ClodVisualType.Third:
						clodView = Instantiate(_clodRockVisualType3, depositGO.transform);
						break;
				}
				clodView.Clod = clod;
				clodView.Deposit = deposit;
				clodView.transform.position = clod.Position;
				clodView.transform.rotation = Quaternion.Euler(clod.Rotation.x,
				clod.Rotation.y, clod.Rotation.z);
				// Scale grows with size as 0.5 + Size/80, so size 0 gives 0.5, 40 gives 1.0 and
				// 100 gives 1.75.
				clodView.transform.localScale = new Vector3(0.5f + clod.Size/80f, 0.5f + clod.Size/80f, 0.5f + clod.Size/80f);
				// After the saved rotation, the clod turns a further Size degrees about its own up
				// axis.
				clodView.transform.Rotate(Vector3.up, clod.Size);
			}
		}
	}
}
