/*
 * Finds walking routes over the lair's tile grid. Each CreatePath call first copies the current
 * tile types from Lair.Map.Current into its own array. It then runs a breadth-first search over
 * the four straight neighbours and returns the route as an AIPath of grid cells, ordered from
 * start to goal. Coordinate and World convert between world positions and cells that are 2 units
 * apart, ignoring height.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hero
{
	public struct IVector2
	{
		public int x;
		public int y;

		public IVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public class AIPath
	{
		public List<IVector2> path = new List<IVector2>();
		public int current = 0;
		/// <summary>
		/// Stays false, with an empty path, when either end is not walkable or the goal can't be
		/// reached.
		/// </summary>
		public bool valid = false;
	}

	public class AIMap
	{
		int _width;
		int _height;
		Tile[] _tiles;

		public AIMap(int width, int height)
		{
			_width = width;
			_height = height;
			_tiles = new Tile[_width * _height];
		}

		public static IVector2 Coordinate(Vector3 position)
		{
			// Example: (3.2, 7.0, 4.6) gives (2, 2), since 1.6 and 2.3 both round to 2; World
			// turns (2, 2) back into (4, 0, 4).
			return new IVector2(Mathf.RoundToInt(position.x / 2.0f), Mathf.RoundToInt(position.z / 2.0f));
		}
		public static Vector3 World(IVector2 coord)
		{
			return new Vector3(coord.x * 2.0f, 0.0f, coord.y * 2.0f);
		}

		public AIPath CreatePath(int x0, int y0, int x1, int y1)
		{
			ReadMap();

			AIPath result = new AIPath();
			// Ends outside the grid are caught here too, since Walkable checks bounds before
			// indexing.
			if(Walkable(x0, y0) == false || Walkable(x1, y1) == false)
			{
				return result;
			}

			// breadth-first search; cameFrom holds the index of the tile each tile was reached from
			int start = x0 + _width * y0;
			int goal = x1 + _width * y1;
			int[] cameFrom = new int[_width * _height];
			for(int i = 0; i < cameFrom.Length; i ++)
			{
				cameFrom[i] = -1;
			}
			// Pointing the start at itself marks it visited and stops the walk back below.
			cameFrom[start] = start;

			int[] stepX = { 1, -1, 0, 0 };
			int[] stepY = { 0, 0, 1, -1 };
			Queue<int> open = new Queue<int>();
			open.Enqueue(start);
			while(open.Count > 0)
			{
				int index = open.Dequeue();
				if(index == goal)
				{
					break;
				}
				int x = index % _width;
				int y = index / _width;
				for(int step = 0; step < 4; step ++)
				{
					int nx = x + stepX[step];
					int ny = y + stepY[step];
					// A cell is queued only the first time it is reached, so the route found has
					// the fewest steps.
					if(Walkable(nx, ny) && cameFrom[nx + _width * ny] < 0)
					{
						cameFrom[nx + _width * ny] = index;
						open.Enqueue(nx + _width * ny);
					}
				}
			}

			if(cameFrom[goal] < 0)
			{
				return result;
			}

			// Example on a 16-wide grid from (0,0) to (2,0): cameFrom[2] is 1 and cameFrom[1] is
			// 0, so the walk collects (2,0), (1,0), (0,0), which is then reversed; start equal to
			// goal gives a single cell.
			int current = goal;
			result.path.Add(new IVector2(current % _width, current / _width));
			while(current != start)
			{
				current = cameFrom[current];
				result.path.Add(new IVector2(current % _width, current / _width));
			}
			result.path.Reverse();
			result.current = 0;
			result.valid = true;
			return result;
		}

		void ReadMap()
		{
			// With no map yet, the array keeps whatever it held before.
			if(Lair.Map.Current == null)
			{
				return;
			}
			for(int x = 0; x < _width; x ++)
			{
				for(int y = 0; y < _height; y ++)
				{
					_tiles[x + _width * y].m_type = (AITileType)Lair.Map.Current.Get(x, y).m_type;
				}
			}
		}

		bool Walkable(int x, int y)
		{
			if(x < 0 || x >= _width || y < 0 || y >= _height)
			{
				return false;
			}
			AITileType type = _tiles[x + _width * y].m_type;
			return type == AITileType.GroundNormal || type == AITileType.GroundEntrance;
		}
	}
}
