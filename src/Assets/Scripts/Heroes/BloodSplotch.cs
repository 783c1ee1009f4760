/*
 * Has no members; GameStart adds it to the blood template.
 */
using UnityEngine;

namespace Hero
{
	public class BloodSplotch : MonoBehaviour
	{
	}
}
