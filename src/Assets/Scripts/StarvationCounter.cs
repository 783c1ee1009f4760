/*
 * Shows remaining starvation time as Game.player_health divided by 0.3, padded to three digits.
 */
using UnityEngine;

public class StarvationCounter : MonoBehaviour
{
  private       TextMesh        _mesh;

  void Update()
  {
    if(_mesh==null)
    {
      _mesh     = GetComponent<TextMesh>();
    }

    if(_mesh!=null)
    {
      // For example, a health of 12 gives 40, shown as "040".
      _mesh.text = "STARVATION IN\n"+(Game.player_health/0.3f).ToString("000");
    }
  }
}
