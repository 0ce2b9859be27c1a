/*
 * Inherits the base helper's ground-offset rule unchanged.
 */
using UnityEngine;

namespace ParkingGame
{
	public class FixedHeightMovementHelper : MovementHelper
	{
	}
}
