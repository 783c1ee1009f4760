/*
 * Holds the bonus that PhotoScorer adds to a photo when this object is close to the camera and in
 * view.
 */
using UnityEngine;

public class PhotoBonus : MonoBehaviour
{
    public float scoreValue = 10f;
}
