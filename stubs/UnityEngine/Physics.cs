// Stand-in for the engine's physics (UnityEngine), kept plain. Each fixed step a Rigidbody moves
// its object from the WheelColliders under it: speed changes by their motor torque less brake
// torque against the motion, over its mass; it turns by the front wheels' steer angle over the
// wheelbase. BoxColliders are taken as world-axis boxes for ground hits, rays and collisions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component { public bool enabled = true; }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 c = transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
				min = new Vector3(Math.Min(min.x, c.x), Math.Min(min.y, c.y), Math.Min(min.z, c.z));
				max = new Vector3(Math.Max(max.x, c.x), Math.Max(max.y, c.y), Math.Max(max.z, c.z));
			}
		}
	}

	public struct JointSpring { public float spring; }
	public struct WheelHit { public Vector3 point; public Collider collider; }
	public struct RaycastHit { public Vector3 point; public Collider collider; }
	public class Collision { public GameObject gameObject; }

	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.2f;
		public JointSpring suspensionSpring;
		public float motorTorque;
		public float brakeTorque;
		public float rpm;

		/// <summary>The highest box top under the wheel centre, within radius and suspension travel.</summary>
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			Vector3 p = transform.position;
			float best = float.MinValue;
			foreach (BoxCollider box in Physics.Boxes()) {
				Vector3 min, max;
				box.Bounds(out min, out max);
				if (p.x < min.x || p.x > max.x || p.z < min.z || p.z > max.z) continue;
				if (max.y > p.y + 1e-4f || max.y < p.y - radius - suspensionDistance || max.y <= best) continue;
				best = max.y;
				hit.point = new Vector3(p.x, max.y, p.z);
				hit.collider = box;
			}
			return hit.collider != null;
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 centerOfMass;
		internal float speed;

		public void Sleep()
		{
			speed = 0f;
			foreach (WheelCollider w in gameObject.GetComponentsInChildren<WheelCollider>()) w.rpm = 0f;
		}

		/// <summary>
		/// The body is empty, so the force is dropped and neither speed nor heading changes; in
		/// Unity this call adds force and torque to the body.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { }

		internal void Step(float dt)
		{
			float drive = 0f, brake = 0f, steer = 0f, front = 0f, back = 0f;
			int fronts = 0, backs = 0;
			WheelCollider[] wheels = gameObject.GetComponentsInChildren<WheelCollider>();
			foreach (WheelCollider w in wheels) {
				float z = transform.InverseTransformPoint(w.transform.position).z;
				float angle = w.transform.localEulerAngles.y;
				if (z > 0f) { front += z; fronts++; steer += angle > 180f ? angle - 360f : angle; }
				else { back += z; backs++; }
				WheelHit hit;
				if (!w.enabled || !w.GetGroundHit(out hit)) continue;
				drive += w.motorTorque / w.radius;
				brake += w.brakeTorque / w.radius;
			}
			speed += drive / mass * dt;
			float stop = brake / mass * dt;
			speed = Math.Abs(speed) <= stop ? 0f : speed - Math.Sign(speed) * stop;
			if (fronts > 0 && backs > 0) {
				float wheelbase = front / fronts - back / backs;
				float yaw = speed * (float)Math.Tan(steer / fronts * Mathf.Deg2Rad) / wheelbase * Mathf.Rad2Deg * dt;
				Vector3 e = transform.eulerAngles;
				transform.eulerAngles = new Vector3(e.x, e.y + yaw, e.z);
			}
			// The body moves only along its forward axis at the wheel-driven speed, with no
			// gravity and no sideways slip, unlike Unity, where a rigidbody falls under gravity by
			// default.
			transform.position = transform.position + transform.forward * speed * dt;
			foreach (WheelCollider w in wheels) w.rpm = speed / (2f * Mathf.PI * w.radius) * 60f;
		}
	}

	public static class Physics
	{
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Reset() { touching.Clear(); }

		internal static List<BoxCollider> Boxes()
		{
			List<BoxCollider> boxes = new List<BoxCollider>();
			foreach (GameObject go in Engine.objects) {
				// Only the first BoxCollider of each object is found, so a second one on the same
				// object takes part in no ground hit, ray or collision; Unity counts every
				// collider.
				BoxCollider b = go.GetComponent<BoxCollider>();
				if (b != null && b.enabled && go.activeInHierarchy) boxes.Add(b);
			}
			return boxes;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			float nearest = maxDistance;
			foreach (BoxCollider box in Boxes()) {
				Vector3 min, max;
				box.Bounds(out min, out max);
				float enter = 0f, exit = float.MaxValue;
				if (!Slab(origin.x, d.x, min.x, max.x, ref enter, ref exit) ||
					!Slab(origin.y, d.y, min.y, max.y, ref enter, ref exit) ||
					!Slab(origin.z, d.z, min.z, max.z, ref enter, ref exit)) continue;
				// A ray that starts inside a box does not hit it.
				if (enter <= 0f || enter > nearest) continue;
				nearest = enter;
				hit.collider = box;
				hit.point = origin + d * enter;
			}
			return hit.collider != null;
		}

		static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
		{
			if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			enter = Math.Max(enter, Math.Min(t1, t2));
			exit = Math.Min(exit, Math.Max(t1, t2));
			return enter <= exit;
		}

		/// <summary>Moves the bodies, then sends OnCollisionEnter to both sides of each new overlap.</summary>
		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in Engine.objects) {
				Rigidbody r = go.GetComponent<Rigidbody>();
				if (r != null && go.activeInHierarchy) bodies.Add(r);
			}
			foreach (Rigidbody r in bodies) r.Step(dt);
			List<BoxCollider> boxes = Boxes();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Rigidbody r in bodies) {
				// Only a box on the body's own object counts for it here; in Unity, colliders on
				// child objects also belong to the rigidbody as one compound shape.
				BoxCollider own = r.GetComponent<BoxCollider>();
				if (own == null || !own.enabled) continue;
				Vector3 amin, amax;
				own.Bounds(out amin, out amax);
				foreach (BoxCollider other in boxes) {
					if (other == own || other.transform.IsChildOf(r.transform)) continue;
					Vector3 bmin, bmax;
					other.Bounds(out bmin, out bmax);
					if (amax.x <= bmin.x || bmax.x <= amin.x || amax.y <= bmin.y || bmax.y <= amin.y || amax.z <= bmin.z || bmax.z <= amin.z) continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(own, other);
					now.Add(pair);
					if (touching.Contains(pair)) continue;
					r.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = other.gameObject });
					other.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = r.gameObject });
				}
			}
			touching = now;
		}
	}
}
