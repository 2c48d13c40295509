/*
 * Gives render layers numbers from map tiles up to roads. NONE is -1, and 0 is not used.
 */
using UnityEngine;

public class RenderLayers
{
	public enum eLayer
	{
		NONE = -1,
		MAP_TILE_1 = 1,
		MAP_TILE_2 = 2,
		SEA = 3,
		LOWER_GROUND = 4,
		GROUND = 5,
		WATER = 6,
		GRASS = 7,
		PLINTH_GRASS = 8,
		GROUND_SAND = 9,
		FAKE_ROAD = 10,
		PATH = 11,
		ROAD = 12,
	};
}
