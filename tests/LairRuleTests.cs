using System;
using Hero;
using Lair;
using UnityEngine;
using Xunit;
using Tile = Lair.Tile;

public class LairRuleTests
{
	// One string a row (y), one char a tile (x): '.' dug, 'E' entrance, 'P' pit, '#' rock.
	static TileListing Dig(params string[] rows)
	{
		Engine.Clear();
		TileListing map = new TileListing(rows[0].Length, rows.Length);
		for (int y = 0; y < rows.Length; y++)
		{
			for (int x = 0; x < rows[y].Length; x++)
			{
				Tile tile = map.Get(x, y);
				if (rows[y][x] == '.') tile.m_type = TileType.GroundNormal;
				if (rows[y][x] == 'E') tile.m_type = TileType.GroundEntrance;
				if (rows[y][x] == 'P') tile.m_type = TileType.DangerPit;
				map.Set(x, y, tile);
			}
		}
		Map.Current = map;
		return map;
	}

	[Fact]
	public void PathTakesTheShortestWayAroundRockOverWalkableNeighbours()
	{
		TileListing map = Dig("E#...", ".P.#.", "...#.", ".....");
		AIPath found = new AIMap(5, 4).CreatePath(0, 0, 2, 0);
		Assert.True(found.valid);
		Assert.Equal(7, found.path.Count);
		Assert.Equal(new IVector2(0, 0), found.path[0]);
		Assert.Equal(new IVector2(2, 0), found.path[6]);
		for (int i = 1; i < found.path.Count; i++)
		{
			IVector2 a = found.path[i - 1], b = found.path[i];
			Assert.Equal(1, Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y));
			TileType type = map.Get(b.x, b.y).m_type;
			Assert.True(type == TileType.GroundNormal || type == TileType.GroundEntrance);
		}
	}

	[Fact]
	public void NoPathToAWalledOffGoalOrOffTheMap()
	{
		Dig(".#.", "##.");
		AIMap ai = new AIMap(3, 2);
		AIPath walled = ai.CreatePath(0, 0, 2, 0);
		Assert.False(walled.valid);
		Assert.Empty(walled.path);
		Assert.False(ai.CreatePath(-1, 1, 2, 0).valid);
		Assert.False(ai.CreatePath(2, 0, 0, 2).valid);
	}

	[Fact]
	public void TilesAreTwoUnitsApart()
	{
		Assert.Equal(new Vector3(6f, 0f, 2f), AIMap.World(AIMap.Coordinate(new Vector3(5.1f, 0.7f, 2.9f))));
	}

	[Fact]
	public void GetAndSetThrowOffEveryEdge()
	{
		TileListing map = Dig("...", "...");
		int[,] outside = { { -1, 0 }, { 3, 0 }, { 0, -1 }, { 0, 2 } };
		for (int i = 0; i < 4; i++)
		{
			int x = outside[i, 0], y = outside[i, 1];
			Assert.Throws<IndexOutOfRangeException>(() => map.Get(x, y));
			Assert.Throws<IndexOutOfRangeException>(() => map.Set(x, y, new Tile()));
		}
	}

	[Fact]
	public void TileAtIsTrueOnlyOnADugTileOnTheMap()
	{
		TileListing map = Dig(".#");
		Assert.True(map.TileAt(0, 0));
		Assert.False(map.TileAt(1, 0));
		Assert.False(map.TileAt(-1, 0));
		Assert.False(map.TileAt(2, 0));
		Assert.False(map.TileAt(0, 1));
	}
}
