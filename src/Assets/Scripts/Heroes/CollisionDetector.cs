/*
 * Tracks which colliders are inside this object's trigger right now. HasCollision is true while
 * any are, and TriggerCollider fetches its own collider once and caches it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hero
{
	public class CollisionDetector : MonoBehaviour
	{
		List<Collider> _touching = new List<Collider>();
		Collider _collider = null;

		public bool HasCollision
		{
			get
			{
				return _touching.Count > 0;
			}
		}
		public Collider TriggerCollider
		{
			get
			{
				if(_collider == null)_collider = GetComponent<Collider>();
				return _collider;
			}
		}

		void OnTriggerEnter(Collider other)
		{
			// No duplicates are added, so a single exit removes the collider.
			if(_touching.Contains(other) == false)_touching.Add(other);
		}
		void OnTriggerExit(Collider other)
		{
			_touching.Remove(other);
		}
	}
}
