/*
 * Classifies tiles for hero AI and pairs a type with a safety value. Unknown, Default and Empty
 * all share 0, and Impassible is -1.
 */
using UnityEngine;

using Hero;

namespace Hero
{
  public enum                         AITileType
  {
    Unknown               = 0,
    Default               = 0,
    Empty                 = 0,
    Impassible            = -1,
    GroundNormal          = 1,
    GroundEntrance        = 2,
    DangerPit             = 10,
  }
  public struct                       Tile
  {
    public      AITileType            m_type;
    public      float                 m_safety;
  }
}
