// Stand-in for Unity's physics: no gravity and no bounce. Non-kinematic rigidbodies move by their
// velocity each frame; sphere colliders that come to overlap (tested along the path a body moved
// in the frame) send OnCollisionEnter once and then OnCollisionStay, or OnTriggerEnter once where
// either is a trigger, to the scripts of both objects. Physics.Raycast hits the same spheres.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public bool isKinematic;
		public float mass = 1;
		public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.gameObject.rigidbody; if (r) return r; } return null; }
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center = Vector3.zero;
		internal Vector3 WorldCenter { get { return transform.position + transform.rotation * center; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return rigidbody ? rigidbody.gameObject : collider.gameObject; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		static HashSet<Tuple<SphereCollider, SphereCollider>> s_setTouching = new HashSet<Tuple<SphereCollider, SphereCollider>>();
		internal static void Reset() { s_setTouching.Clear(); }

		internal static void Step(float dt)
		{
			List<SphereCollider> colliders = Engine.SceneObjects().SelectMany(g => g.m_lisComp).OfType<SphereCollider>().Where(c => c.enabled).ToList();
			Dictionary<SphereCollider, Vector3> before = colliders.ToDictionary(c => c, c => c.WorldCenter);
			// Bodies move only by their velocity here, with no gravity and no collision response,
			// unlike Unity, where a rigidbody falls by default and contacts push bodies apart.
			foreach (Rigidbody rb in Engine.SceneObjects().Select(g => g.rigidbody).Where(r => r != null && !r.isKinematic))
				rb.transform.position += rb.velocity * dt;

			HashSet<Tuple<SphereCollider, SphereCollider>> touching = new HashSet<Tuple<SphereCollider, SphereCollider>>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					SphereCollider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null || ra == rb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					Vector3 pa, pb;
					if (!Sweep(before[a], a.WorldCenter, before[b], b.WorldCenter, a.radius + b.radius, out pa, out pb)) continue;
					Tuple<SphereCollider, SphereCollider> key = Tuple.Create(a, b);
					touching.Add(key);
					bool enter = !s_setTouching.Contains(key);
					if (trigger)
					{
						// Triggers get only OnTriggerEnter in this stub, and no Exit message is
						// sent for triggers or collisions, while Unity also sends OnTriggerStay
						// each frame and sends OnTriggerExit and OnCollisionExit when contact
						// ends.
						if (!enter) continue;
						Notify(a, "OnTriggerEnter", b);
						Notify(b, "OnTriggerEnter", a);
						continue;
					}
					Vector3 n = Vector3.Normalize(pb - pa);
					if (n == Vector3.zero) n = Vector3.up;
					Vector3 point = pa + n * a.radius;
					string msg = enter ? "OnCollisionEnter" : "OnCollisionStay";
					Notify(a, msg, new Collision { collider = b, contacts = new[] { new ContactPoint { point = point, normal = -n } } });
					Notify(b, msg, new Collision { collider = a, contacts = new[] { new ContactPoint { point = point, normal = n } } });
				}
			s_setTouching = touching;
		}

		// Closest approach of two spheres moving linearly over the frame; true where they come within
		// the given distance, with their centres at that moment.
		static bool Sweep(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, float dist, out Vector3 pa, out Vector3 pb)
		{
			Vector3 d0 = b0 - a0, dv = (b1 - a1) - d0;
			float t = dv.sqrMagnitude < 1e-10f ? 1 : Mathf.Clamp01(-Vector3.Dot(d0, dv) / dv.sqrMagnitude);
			if ((d0 + dv).sqrMagnitude <= dist * dist) t = 1;
			pa = a0 + (a1 - a0) * t;
			pb = b0 + (b1 - b0) * t;
			return (pb - pa).sqrMagnitude <= dist * dist;
		}

		static void Notify(Collider c, string message, object arg)
		{
			Rigidbody rb = c.attachedRigidbody;
			GameObject go = rb ? rb.gameObject : c.gameObject;
			foreach (MonoBehaviour b in go.m_lisComp.OfType<MonoBehaviour>().ToList())
				Engine.Send(b, message, arg);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			Vector3 dir = Vector3.Normalize(ray.direction);
			foreach (SphereCollider c in Engine.SceneObjects().SelectMany(g => g.m_lisComp).OfType<SphereCollider>().Where(c => c.enabled))
			{
				Vector3 oc = ray.origin - c.WorldCenter;
				float bq = Vector3.Dot(oc, dir), cq = oc.sqrMagnitude - c.radius * c.radius, disc = bq * bq - cq;
				if (cq <= 0 || disc < 0) continue;
				float t = -bq - (float)Math.Sqrt(disc);
				if (t < 0 || t > distance || t >= hitInfo.distance) continue;
				hitInfo.distance = t;
				hitInfo.point = ray.origin + dir * t;
				hitInfo.collider = c;
			}
			return hitInfo.collider != null;
		}
	}
}
