/*
 * On Start, publishes a fresh grid of empty tiles as Map.Current, 16 by 16 by default.
 */
using UnityEngine;

namespace Lair {
public class Map : MonoBehaviour {
	public static TileListing Current;

	public int m_width = 16;
	public int m_height = 16;

	void Start()
	{
		Current = new TileListing(m_width, m_height);
		Current.CreateEmptyTiles();
	}
}
}
