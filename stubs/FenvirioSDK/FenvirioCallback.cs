// Stand-in for the Fenvirio platform SDK's way back into the game: callbacks arrive on a later frame, as messages from the phone side do.
using System.Collections.Generic;
using UnityEngine;

namespace Fenvirio.FenvirioSDK
{
	internal class FenvirioCallback : MonoBehaviour
	{
		private static FenvirioCallback instance_ = null;
		private static List<System.Action<FenvirioSDKInterface>> queue_ = new List<System.Action<FenvirioSDKInterface>>();

		/// <summary>
		/// Queues a call on the game's receiver (FenvirioSDKAndroidManager.instance), made on the
		/// next frame. With no receiver then, the call is dropped.
		/// </summary>
		internal static void Send(System.Action<FenvirioSDKInterface> call)
		{
			if (instance_ == null)
			{
				GameObject go = new GameObject("FenvirioSDKCallback");
				DontDestroyOnLoad(go);
				instance_ = go.AddComponent<FenvirioCallback>();
			}
			queue_.Add(call);
		}

		private void Update()
		{
			if (queue_.Count == 0)
				return;

			// Calls queued while these run wait for the next frame.
			List<System.Action<FenvirioSDKInterface>> calls = new List<System.Action<FenvirioSDKInterface>>(queue_);
			queue_.Clear();

			for (int i = 0; i < calls.Count; i++)
			{
				FenvirioSDKAndroidManager receiver = FenvirioSDKAndroidManager.instance;
				if (receiver == null)
					continue;
				calls[i](receiver);
			}
		}

		// Calls still queued when the engine drops this object belong to the world it dropped.
		private void OnDestroy()
		{
			if (instance_ == this)
			{
				instance_ = null;
				queue_.Clear();
			}
		}
	}
}
