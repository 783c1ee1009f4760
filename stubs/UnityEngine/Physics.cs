// A stand-in for Unity's engine: the least physics that lets the scripts run (boxes, gravity, push-out,
// contact and trigger messages, raycasts). It is not a physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		/// <summary>
		/// A collider without its own override reports a zero-size box at its transform's position,
		/// unlike Unity, whose bounds enclose the collider's shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				Vector3 extents = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					Vector3 axis = Vector3.zero;
					axis[i] = size[i] * 0.5f;
					axis = r * axis;
					for (int k = 0; k < 3; k++) extents[k] += Math.Abs(axis[k]);
				}
				return new Bounds(transform.position + r * center, extents * 2f);
			}
		}
	}

	// An upright capsule, kept as an unturned box.
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float height = 2f;
		public float radius = 0.5f;
		public override Bounds bounds { get { return new Bounds(transform.position + center, new Vector3(radius * 2f, height, radius * 2f)); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;
		public bool freezeRotation;
		/// <summary>
		/// The position is ignored, so no torque arises, unlike Unity, which also spins the body
		/// when the force acts off its centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { velocity += force / mass * Time.deltaTime; }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		internal static readonly Dictionary<KeyValuePair<Collider, Collider>, bool> Contacts = new Dictionary<KeyValuePair<Collider, Collider>, bool>();
		const float Touch = 0.01f;

		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.Components) if (c is Collider && c) list.Add((Collider)c);
			}
			return list;
		}

		static float Overlap(Bounds a, Bounds b, int axis)
		{
			return Math.Min(a.max[axis], b.max[axis]) - Math.Max(a.min[axis], b.min[axis]);
		}

		internal static void Step()
		{
			List<Collider> colliders = Colliders();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in Engine.Objects)
			{
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb != null && go.activeInHierarchy && !rb.isKinematic) bodies.Add(rb);
			}

			// gravity, motion, and push-out of solid static colliders along the axis of least overlap
			foreach (Rigidbody rb in bodies)
			{
				if (rb.useGravity) rb.velocity += new Vector3(0f, -9.81f, 0f) * Time.deltaTime;
				rb.transform.position += rb.velocity * Time.deltaTime;
				foreach (Collider c in colliders)
				{
					if (c.isTrigger || c.attachedRigidbody != rb) continue;
					foreach (Collider s in colliders)
					{
						// Only colliders without a rigidbody push a body out, so two moving bodies
						// pass through each other, unlike Unity.
						if (s.isTrigger || s.attachedRigidbody != null) continue;
						Bounds a = c.bounds, b = s.bounds;
						int axis = 0;
						for (int i = 1; i < 3; i++) if (Overlap(a, b, i) < Overlap(a, b, axis)) axis = i;
						float depth = Overlap(a, b, axis);
						if (depth <= 0f) continue;
						Vector3 push = Vector3.zero;
						push[axis] = a.center[axis] < b.center[axis] ? -depth : depth;
						rb.transform.position += push;
						Vector3 v = rb.velocity;
						v[axis] = 0f;
						// resting on it: friction slows the slide
						Vector2 slide = new Vector2(v.x, v.z);
						if (axis == 1 && push.y > 0f && slide.magnitude > 0f)
						{
							// Friction is a fixed slowdown of 6 units per second squared while
							// resting on top, whatever the materials, unlike Unity, where physic
							// materials set it.
							slide = slide.normalized * Math.Max(0f, slide.magnitude - 6f * Time.deltaTime);
							v.x = slide.x;
							v.z = slide.y;
						}
						rb.velocity = v;
					}
				}
			}

			// contact and trigger messages
			Dictionary<KeyValuePair<Collider, Collider>, bool> now = new Dictionary<KeyValuePair<Collider, Collider>, bool>();
			int n = colliders.Count;
			Rigidbody[] owner = new Rigidbody[n];
			Bounds[] box = new Bounds[n];
			for (int i = 0; i < n; i++) { owner[i] = colliders[i].attachedRigidbody; box[i] = colliders[i].bounds; }
			for (int i = 0; i < n; i++)
			{
				if (owner[i] == null) continue;
				for (int j = 0; j < n; j++)
				{
					if (j == i || owner[j] == owner[i] || (owner[j] != null && j < i)) continue;
					bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
					if (!trigger && owner[i].isKinematic && (owner[j] == null || owner[j].isKinematic)) continue;
					if (Overlap(box[i], box[j], 0) < -Touch || Overlap(box[i], box[j], 1) < -Touch || Overlap(box[i], box[j], 2) < -Touch) continue;
					now[new KeyValuePair<Collider, Collider>(colliders[i], colliders[j])] = trigger;
				}
			}
			foreach (KeyValuePair<KeyValuePair<Collider, Collider>, bool> pair in now)
				Notify(pair.Key, pair.Value, Contacts.ContainsKey(pair.Key) ? "Stay" : "Enter");
			foreach (KeyValuePair<KeyValuePair<Collider, Collider>, bool> pair in Contacts)
				if (!now.ContainsKey(pair.Key)) Notify(pair.Key, pair.Value, "Exit");
			Contacts.Clear();
			foreach (KeyValuePair<KeyValuePair<Collider, Collider>, bool> pair in now) Contacts.Add(pair.Key, pair.Value);
		}

		static void Notify(KeyValuePair<Collider, Collider> pair, bool trigger, string phase)
		{
			Collider a = pair.Key, b = pair.Value;
			if (trigger)
			{
				Engine.SendToObject(a.gameObject, "OnTrigger" + phase, b);
				Engine.SendToObject(b.gameObject, "OnTrigger" + phase, a);
			}
			else
			{
				Engine.SendToObject(a.gameObject, "OnCollision" + phase, new Collision { collider = b });
				Engine.SendToObject(b.gameObject, "OnCollision" + phase, new Collision { collider = a });
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, ~(1 << 2));
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// The ray is tested against axis-aligned bounds, so a turned BoxCollider is hit on
				// its enclosing box, unlike Unity, which tests the box's own faces.
				Bounds b = c.bounds;
				if (b.Contains(ray.origin)) continue;
				float enter = 0f, exit = maxDistance;
				int face = -1;
				for (int i = 0; i < 3 && enter <= exit; i++)
				{
					float o = ray.origin[i], d = ray.direction[i];
					if (Math.Abs(d) < 1e-8f)
					{
						if (o < b.min[i] || o > b.max[i]) exit = -1f;
						continue;
					}
					float t0 = (b.min[i] - o) / d, t1 = (b.max[i] - o) / d;
					if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
					if (t0 > enter) { enter = t0; face = i; }
					exit = Math.Min(exit, t1);
				}
				if (face < 0 || enter > exit || (found && enter >= hitInfo.distance)) continue;
				found = true;
				Vector3 normal = Vector3.zero;
				normal[face] = ray.direction[face] > 0 ? -1f : 1f;
				hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, normal = normal, distance = enter, collider = c };
			}
			return found;
		}
	}
}
