/*
 * Holds a rectangular grid of Tile values in a flat array and, once CreateEmptyTiles runs, one
 * instantiated scene object per cell. Get and Set address cells as x + width*y and throw on
 * coordinates outside the grid, while TileAt and tileInDirection return false instead of throwing.
 * UpdateTiles and UpdateAround ask the in-game tile components to refresh. CreateEmptyTiles has to
 * run before those two and before GetObj, because the object list is only created there.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Lair {
public class TileListing {
	// Constructor
	public TileListing (int width, int height) {
		_width = width;
        _height = height;
        _tiles = new Tile[_width * _height];
	}

	// Data
	private int _width;
	private int _height;
	private Tile[] _tiles;
	/// <summary>
	/// Filled in x-major order by CreateEmptyTiles, so the object for (x, y) sits at index x*height
	/// + y, unlike the tile array.
	/// </summary>
	private List<GameObject> _objects;

	// Properties
	public int Width {
		get { return _width; }
	}
	public int Height {
		get { return _height; }
	}

	// Method
	public Tile Get (int x, int y) {
        if (x < 0 || x >= _width || y < 0 || y >= _height) {
            throw new IndexOutOfRangeException("Invalid coordinates - X:"+x+" - Y:"+y);
        }
		return _tiles [x + _width * y];
	}
	
	public void Set (int x, int y, Tile tile) {
        if (x < 0 || x >= _width || y < 0 || y >= _height) {
            throw new IndexOutOfRangeException("Invalid coordinates - X:"+x+" - Y:"+y);
        }
		_tiles [x + _width * y] = tile;
	}
	
	public GameObject GetObj(int x, int y) {
        if (x < 0 || x >= _width || y < 0 || y >= _height) {
            throw new IndexOutOfRangeException("Invalid coordinates - X:"+x+" - Y:"+y);
        }
        // Matches the creation order: with height 4, cell (2, 1) was the 10th object added, at
        // index 1 + 4*2 = 9.
        return _objects[y + _height * x];
	}

	// Misc
	public void CreateEmptyTiles() {
		_objects = new List<GameObject>();

		for (int x = 0; x < Width; x++) {
			for (int y = 0; y < Height; y++) {
				GameObject obj = (GameObject)GameObject.Instantiate(Files.Current.tilePrefab);
				obj.GetComponent<Lair.Tile_InGame>().x = x;
				obj.GetComponent<Lair.Tile_InGame>().y = y;
				obj.name = "Tile - "+x+" "+y;
				obj.layer = 13;
				// Cells are laid out 2 world units apart on the XZ plane, so cell (3, 1) lands at
				// (6, 0, 2).
				obj.transform.position = new Vector3(x*2, 0, y*2);
				
				Tile tile = Get(x, y);
				tile.m_object = obj;
				Set(x, y, tile);

				_objects.Add(obj);
			}
		}

        // Runs only after the loop, so every tile object exists before any of them is refreshed.
        UpdateTiles();
	}

	public void UpdateTiles() {
		foreach (GameObject obj in _objects) {
            obj.GetComponent<Lair.Tile_InGame>().updateTile();
		}
	}
	public void UpdateAround(int x,int y) {
		Vector2[] around = tilesAround(x,y);
		foreach(Vector2 pos in around) {
			// Keeps only strictly interior cells, which also drops any entry that tilesAround left
			// at its (0, 0) default.
			if(pos.x > 0 && pos.x < Width - 1 && pos.y > 0 && pos.y < Height - 1) {
				GetObj((int)pos.x,(int)pos.y).GetComponent<Lair.Tile_InGame>().updateTile();
			}
		}
	}
	public Vector2[] tilesAround(int x, int y) {
	
		// Slots hold the offsets (-1,-1), (0,-1), (+1,-1), (-1,0), (+1,0), (-1,+1), (0,+1),
		// (+1,+1) in that order; a slot whose bound check fails stays at (0, 0).
		Vector2[] surrounding = new Vector2[8];
		for(int i=0;i<surrounding.Length;i++){
			surrounding[i] = new Vector2(0f,0f);
		}
		
		//Keeps checking within the bounds
		if(x > 0 && y > 0)
			surrounding[0] = new Vector2(x-1,y-1);
		if(x > 0)
			surrounding[3] = new Vector2(x-1,y);
		if(x > 0 && y < Height-2)
			surrounding[5] = new Vector2(x-1,y+1);
		if(y > 0)
			surrounding[1] = new Vector2(x,y-1);
		if(y > 0 && x < Width-2)
			surrounding[2] = new Vector2(x+1,y-1);
		if(x < Width-2)
			surrounding[4] = new Vector2(x+1,y);
		if(y < Height-2)
			surrounding[6] = new Vector2(x,y+1);
		if(y < Height-2 && x < Width-2)
			surrounding[7] = new Vector2(x+1,y+1);
		
	
		return surrounding;
	}
	public bool TileAt(int x,int y) {
		// Out-of-range coordinates count as no tile rather than throwing, so callers can probe
		// past the edge.
		if(x < 0 || x > _width - 1 || y < 0 || y > _height - 1)
			return false;
		else if (Get(x,y).m_type != TileType.Empty)
			return true;
		else
			return false;
	}
	/// <summary>
	/// Direction names are matched exactly and case-sensitively; up is +y and down is -y, and an
	/// unknown name yields false.
	/// </summary>
	public bool tileInDirection(string dir,int x,int y) {
		if(dir == "right")
			return (TileAt(x+1,y));
		else if(dir == "left")
			return (TileAt(x-1,y));
		else if(dir == "up")
			return (TileAt(x,y+1));
		else if(dir == "down")
			return (TileAt(x,y-1));
		else if(dir == "uLeft")
			return (TileAt(x-1,y+1));
		else if(dir == "uRight")
			return (TileAt(x+1,y+1));
		else if(dir == "bLeft")
			return (TileAt(x-1,y-1));
		else if(dir == "bRight")
			return (TileAt(x+1,y-1));
		
		return false;
	}
	public bool isSurrounded(int x,int y) {
		
		// Cells within this margin of the edge report false before any neighbour is read.
		if(x < 2|| x > Width - 2 || y < 2|| y > Height - 2)
			return false;
		
		Tile tile = Get(x,y);
		int type = ((int)tile.m_type);
     	
		bool left,right,down,up;
		
		tile = Get(x,y+1);
		if((int)tile.m_type == type)
			down = true;
		else
			down = false;
		
		tile = Get(x,y-1);
		if((int)tile.m_type == type)
			up = true;
		else
			up = false;
		
		tile = Get(x+1,y);
		if((int)tile.m_type == type)
			right = true;
		else
			right = false;
		
		tile = Get(x-1,y);
		if((int)tile.m_type == type)
			left = true;
		else
			left = false;
		
		// Only the four orthogonal neighbours are compared; diagonal cells do not affect the
		// result.
		if(left && right && down && up)
			return true;
		else
			return false;
	}
}
}
