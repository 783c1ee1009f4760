/*
 * Depth-first search of a transform's descendants, not the transform itself, for a name. Each
 * child is checked before its own subtree, and the result is null if none matches.
 */
using UnityEngine;

public static class TransformExtensions
{
  public static Transform FindChildRecursively(this Transform transform, string name)
  {
    foreach(Transform child in transform)
    {
      if(child.gameObject.name == name)
      {
        return child;
      }
      Transform found = child.FindChildRecursively(name);
      if(found != null)
      {
        return found;
      }
    }
    return null;
  }
}
