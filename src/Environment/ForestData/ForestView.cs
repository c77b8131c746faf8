/*
 * Links a forest object in the scene to its saved Forest data.
 */
using UnityEngine;

namespace Fennolix.Environment.ForestData
{
	public class ForestView : MonoBehaviour
	{
		public Forest Forest;
	}
}
