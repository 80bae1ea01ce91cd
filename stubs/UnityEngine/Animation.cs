// Stand-in for the Unity engine: the animator reports the state it was told to play and how far it
// has run (one second a loop), and the navigation agent moves its object toward a destination.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal float m_NormalizedTime;

		public int nameHash
		{
			get { return m_Name; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == m_Name;
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		private int m_State;
		private float m_StateTime;
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = 17;
				foreach (char c in name)
					hash = hash * 31 + c;
				return hash;
			}
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			m_State = stateNameHash;
			m_StateTime = Time.time - normalizedTime;
		}

		/// <summary>
		/// Both overloads ignore transitionDuration and switch at once; Unity blends between the
		/// states.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0f)
		{
			Play(stateName, layer, normalizedTime);
		}

		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = 0f)
		{
			Play(stateNameHash, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// Layer is ignored; normalizedTime counts seconds since Play times speed, where Unity
			// divides by the state's length.
			return new AnimatorStateInfo { m_Name = m_State, m_NormalizedTime = (Time.time - m_StateTime) * speed };
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		public void SetInteger(string name, int value)
		{
			m_Integers[name] = value;
		}
	}

	public class NavMeshAgent : MonoBehaviour
	{
		public float speed = 3.5f;
		public Vector3 destination;
		public Vector3 nextPosition;
		private bool m_Stopped = true;

		public void SetDestination(Vector3 target)
		{
			destination = target;
			m_Stopped = false;
		}

		public void Stop()
		{
			m_Stopped = true;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			nextPosition = newPosition;
			return true;
		}

		public void Resume()
		{
			m_Stopped = false;
		}

		void Update()
		{
			if (m_Stopped)
				return;
			// Moves straight at constant speed, with no navmesh path as Unity's agent follows.
			transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
			nextPosition = transform.position;
		}
	}
}
