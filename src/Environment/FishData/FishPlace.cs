/*
 * Empty marker component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Fennolix.Environment.FishData
{
	public class FishPlace : MonoBehaviour
	{
	}
}
