/*
 * Describes one lair tile: its type plus lists of attached game objects and traps, and one main
 * object. Default and Empty share value 0.
 */
using UnityEngine;
using System.Collections.Generic;

using Lair;

namespace Lair
{
  public struct           Tile
  {
    public          TileType              m_type;
    public          List<GameObject>      m_gameobjects;
    public          List<CTrapBase>       m_traps;
    public          GameObject            m_object;
  }
  public enum             TileType
  {
    Default               = 0,
    Empty                 = 0,
    GroundNormal          = 1,
    GroundEntrance        = 2,
    DangerPit             = 10,
  }
}
