/*
 * Enumerates three placement positions, left, right and middle, stored as ints 0, 1 and 2.
 */
using UnityEngine;

public enum ObstaclePlacement : int {
	OBSTACLE_PLACEMENT_LEFT,
	OBSTACLE_PLACEMENT_RIGHT,
	OBSTACLE_PLACEMENT_MIDDLE
}
