/*
 * Removes its fungus from the forest's data when disabled, except while the world lifecycle state
 * is Stop or when no forest is linked.
 */
using UnityEngine;

namespace Fennolix.Environment.ForestData
{
	public class FungusView : MonoBehaviour
	{
		public Fungus Fungus;
		public Rigidbody Rigidbody;
		public Forest Forest;
		void OnDisable()
		{
			if (Fennolix.Utils.WorldLifecycleHelper.CurrentState == Fennolix.Utils.WorldLifecycleHelper.LifecycleState.Stop || Forest == null)
			 {
				 return;
			 }
			 Debug.Log("You catch fungus!");
			 Forest.Funguses.Remove(Fungus);
		}
	}
}
