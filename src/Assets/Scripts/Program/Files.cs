/*
 * Holds shared assets: prefabs, photography sounds and a GUI skin. Awake sets Files.Current, and
 * GameStart fills in the fields right after adding it.
 */
using UnityEngine;

public class Files : MonoBehaviour
{
  public static Files Current;

  [System.Serializable]
  public class PhotographySounds
  {
    public AudioClip camera_short;
    public AudioClip camera_long;
  }

  public GameObject         tilePrefab;
  public GameObject         maleHeroPrefab;
  public PhotographySounds  photographySounds = new PhotographySounds();
  public GUISkin            m_skin;

  void Awake()
  {
    Current = this;
  }
}
