// Stand-in for the Unity engine: colliders, cameras and rays. There is no physics simulation: a box
// reports a character that enters it (OnTriggerEnter) and a ray hits the boxes it passes through.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal bool Contains(Vector3 point)
		{
			Vector3 c = transform.position + center;
			return System.Math.Abs(point.x - c.x) <= size.x / 2f && System.Math.Abs(point.y - c.y) <= size.y / 2f && System.Math.Abs(point.z - c.z) <= size.z / 2f;
		}
	}

	public class CharacterController : Collider
	{
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		// Each trigger box and the character controllers that were inside it last frame.
		private static readonly Dictionary<BoxCollider, List<Collider>> s_Inside = new Dictionary<BoxCollider, List<Collider>>();

		/// <summary>
		/// Not Unity's API: run once a frame by the engine. Sends OnTriggerEnter(collider) to the
		/// object of an enabled trigger box for each enabled character controller that has come inside
		/// it since the last frame.
		/// </summary>
		internal static void UpdateTriggers()
		{
			List<BoxCollider> boxes = new List<BoxCollider>();
			List<Collider> movers = new List<Collider>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					if (box.enabled && box.isTrigger)
						boxes.Add(box);
				}
				foreach (CharacterController mover in go.GetComponents<CharacterController>())
				{
					if (mover.enabled)
						movers.Add(mover);
				}
			}
			foreach (BoxCollider box in new List<BoxCollider>(s_Inside.Keys))
			{
				if (!boxes.Contains(box))
					s_Inside.Remove(box);
			}
			foreach (BoxCollider box in boxes)
			{
				List<Collider> inside;
				if (!s_Inside.TryGetValue(box, out inside))
				{
					inside = new List<Collider>();
					s_Inside[box] = inside;
				}
				inside.RemoveAll(c => !movers.Contains(c));
				foreach (Collider mover in movers)
				{
					if (!box.Contains(mover.transform.position))
					{
						inside.Remove(mover);
						continue;
					}
					if (inside.Contains(mover))
						continue;
					inside.Add(mover);
					Engine.Send(box.gameObject, "OnTriggerEnter", mover);
				}
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity)
		{
			RaycastHit[] hits = RaycastAll(ray, distance);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		/// <summary>The enabled boxes the ray passes through, nearest first (sampled along the ray).</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			float reach = float.IsInfinity(distance) ? 1000f : distance;
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					if (!box.enabled)
						continue;
					for (float d = 0f; d <= reach; d += 0.1f)
					{
						if (box.Contains(ray.origin + ray.direction * d))
						{
							hits.Add(new RaycastHit { collider = box, distance = d });
							break;
						}
					}
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}

	public class Camera : Behaviour
	{
		public float depth;
		public float fieldOfView = 60f;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllObjects())
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled && go.activeInHierarchy && go.CompareTag("MainCamera"))
						return cam;
				}
				return null;
			}
		}

		/// <summary>No screen: the ray starts at the camera and looks along its forward axis.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position, Vector3.forward);
		}
	}
}
