// Stand-in for the iTween tweening plugin: MoveTo moves a transform over time, along a path or to a position.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear
	}

	// Every running tween, so that Stop() can end them all.
	private static List<iTween> tweens_ = new List<iTween>();

	private Vector3[] points_;
	private float[] distances_;
	private bool isLocal_;
	private float time_;
	private float elapsed_;
	private string onComplete_;
	private bool running_;

	/// <summary>
	/// Pairs the arguments as key, value, key, value...
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>
	/// Reads "position" or "path" (Vector3[]), "movetopath" (default true: start from the current
	/// position), "islocal", "time" (default 1 s) or "speed" (units per second), and "oncomplete"
	/// (a method name sent to the target when the move ends). Every ease is linear.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		// A new move replaces the target's running one.
		iTween[] olds = target.GetComponents<iTween>();
		for (int i = 0; i < olds.Length; i++)
		{
			olds[i].Dispose();
		}

		bool isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		Vector3 start = isLocal ? target.transform.localPosition : target.transform.position;

		List<Vector3> points = new List<Vector3>();
		if (args.ContainsKey("path"))
		{
			bool moveToPath = !args.ContainsKey("movetopath") || (bool)args["movetopath"];
			if (moveToPath)
			{
				points.Add(start);
			}
			points.AddRange((Vector3[])args["path"]);
		}
		else
		{
			points.Add(start);
			points.Add((Vector3)args["position"]);
		}

		float[] distances = new float[points.Count];
		for (int i = 1; i < points.Count; i++)
		{
			distances[i] = distances[i - 1] + (points[i] - points[i - 1]).magnitude;
		}

		float time = 1f;
		if (args.ContainsKey("time"))
		{
			time = System.Convert.ToSingle(args["time"]);
		}
		else if (args.ContainsKey("speed"))
		{
			time = distances[distances.Length - 1] / System.Convert.ToSingle(args["speed"]);
		}

		iTween tween = target.AddComponent<iTween>();
		tween.points_ = points.ToArray();
		tween.distances_ = distances;
		tween.isLocal_ = isLocal;
		tween.time_ = time;
		tween.elapsed_ = 0f;
		tween.onComplete_ = args.ContainsKey("oncomplete") ? (string)args["oncomplete"] : null;
		tween.running_ = true;
		tweens_.Add(tween);
	}

	/// <summary>
	/// Stops every running tween in the scene.
	/// </summary>
	public static void Stop()
	{
		List<iTween> tweens = new List<iTween>(tweens_);
		for (int i = 0; i < tweens.Count; i++)
		{
			if (tweens[i] != null)
			{
				tweens[i].Dispose();
			}
		}
		tweens_.Clear();
	}

	private void Update()
	{
		if (!running_)
			return;

		elapsed_ += Time.deltaTime;
		float percentage = (time_ > 0f) ? Mathf.Clamp01(elapsed_ / time_) : 1f;
		Apply(percentage);

		if (percentage >= 1f)
		{
			Dispose();
			if (!string.IsNullOrEmpty(onComplete_))
			{
				gameObject.SendMessage(onComplete_, null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnDestroy()
	{
		tweens_.Remove(this);
	}

	private void Dispose()
	{
		if (!running_)
			return;
		running_ = false;
		tweens_.Remove(this);
		Destroy(this);
	}

	// Places the transform at the given fraction of the path's length; the path runs straight
	// from node to node.
	private void Apply(float percentage)
	{
		Vector3 position = points_[points_.Length - 1];
		float total = distances_[distances_.Length - 1];
		if (percentage < 1f && total > 0f)
		{
			float distance = total * percentage;
			for (int i = 1; i < points_.Length; i++)
			{
				if (distance <= distances_[i])
				{
					float length = distances_[i] - distances_[i - 1];
					float t = (length > 0f) ? (distance - distances_[i - 1]) / length : 1f;
					position = Vector3.Lerp(points_[i - 1], points_[i], t);
					break;
				}
			}
		}

		if (isLocal_)
			transform.localPosition = position;
		else
			transform.position = position;
	}
}
