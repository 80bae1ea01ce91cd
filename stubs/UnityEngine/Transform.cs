// Stand-in for the Unity engine (UnityEngine.Transform): parent and children, and positions as the
// parent chain plus the local offset (rotation and scale do not compose).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (ReferenceEquals(m_Parent, newParent))
				return;
			Vector3 world = position;
			bool was = gameObject.activeInHierarchy;
			if (!ReferenceEquals(m_Parent, null))
				m_Parent.children.Remove(this);
			m_Parent = newParent;
			if (!ReferenceEquals(newParent, null))
				newParent.children.Add(this);
			if (worldPositionStays)
				position = world;
			bool now = gameObject.activeInHierarchy;
			if (was && !now)
				Engine.Deactivate(gameObject);
			else if (!was && now)
				Engine.Activate(gameObject);
		}

		public Transform root
		{
			get { return ReferenceEquals(m_Parent, null) ? this : m_Parent.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>Finds a child by name, or a descendant by a path of names separated by '/'.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? localPosition : m_Parent.position + localPosition; }
			set { localPosition = ReferenceEquals(m_Parent, null) ? value : value - m_Parent.position; }
		}

		public Quaternion rotation
		{
			get { return localRotation; }
			set { localRotation = value; }
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 eulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		/// <summary>A local point in world space (the parent chain's offsets; rotation and scale aside).</summary>
		public Vector3 TransformPoint(Vector3 position)
		{
			return this.position + position;
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			// relativeTo is ignored here, whereas in Unity Space.World turns about the world axes.
			this.eulerAngles = this.eulerAngles + eulerAngles;
		}

		/// <summary>Turns about the vertical axis to face the target.</summary>
		public void LookAt(Vector3 worldPosition)
		{
			// Unity would also pitch toward the target; here only the yaw changes, and a target
			// straight above or below changes nothing.
			Vector3 d = worldPosition - position;
			if (d.x != 0f || d.z != 0f)
				localRotation = Quaternion.Euler(0f, (float)(System.Math.Atan2(d.x, d.z) * 180.0 / System.Math.PI), 0f);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				if (ReferenceEquals(t, parent))
					return true;
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}
	}
}
