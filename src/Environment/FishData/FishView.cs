/*
 * Holds a fish's data and raises OnCatched with it when disabled, except while the world lifecycle
 * state is Stop.
 */
using System;
using Fennolix.Environment.Animals;
using Fennolix.Utils;

namespace Fennolix.Environment.FishData
{
	public class FishView : CreatureView
	{
		public Fish Fish;

		public event Action<Fish> OnCatched;

		void OnDisable()
		{
			if (WorldLifecycleHelper.CurrentState == WorldLifecycleHelper.LifecycleState.Stop)
			{
				return;
			}
			OnCatched?.Invoke(Fish);
		}
	}
}
