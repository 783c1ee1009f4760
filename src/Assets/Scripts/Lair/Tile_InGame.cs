/*
 * Shows its Rock child only while its map tile at (x, y) is Empty; the child is looked up once and
 * cached.
 */
using UnityEngine;

namespace Lair {
public class Tile_InGame : MonoBehaviour {
	public int x;
	public int y;

	private Transform _rock;

	public void updateTile()
	{
		if(_rock == null) {
			_rock = transform.Find("Rock");
		}
		if(_rock == null) return;
		_rock.gameObject.SetActive(Map.Current.Get(x, y).m_type == TileType.Empty);
	}
}
}
