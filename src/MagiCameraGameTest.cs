/*
 * Pins the main camera to the position it had when this component was enabled, rewriting that
 * position every frame. While a rumble from SetRumble is running, it adds a random offset. The
 * pinch handlers adjust zoomAmount_, which Update clamps to 0.5 to 1.0.
 */
using UnityEngine;

public class MagiCameraGameTest : MonoBehaviour 
{
	private bool		rumbleOn_ = false;			// 揺れているかどうか
	private float		rumbleEndTime_ = 0.0f;		// 揺れの起動にかける時間
	private float		rumblePower_ = 0.0f;		// 揺れの強さ
	
	private bool		pinching_ = false;
	
	private Vector3		cameraPosition_ 	= Vector3.zero;
	private float		zoomSpeed_ 			= 0.001f;
	private float		zoomAmount_ 		= 1.0f;
	
	// Use this for initialization
	private void Start() 
	{
	}
	
	// Update is called once per frame
	private void Update() 
	{
		if(CharacterManager.Instance == null)
			return;
		
		Vector3 position = this.cameraPosition_;
	
		zoomAmount_ = Mathf.Clamp(zoomAmount_,0.5f,1.0f);
		
		//****************************************
		//揺れてるかどうか 最終的に位置に加算する奴　
		//****************************************
		if(this.rumbleOn_)
		{
			// Time.time is scaled, so slow motion stretches the rumble. Calling SetRumble again
			// restarts the duration and replaces the power.
			if(Time.time > this.rumbleEndTime_)
			{
				this.rumbleOn_ = false;
			}
			else
			{
				// insideUnitSphere has radius 1, so a power of 0.2 moves the camera up to 0.2
				// units, with a new offset each frame.
				position += this.rumblePower_ * Random.insideUnitSphere;
			}
		}
		
		
		Camera.main.transform.position = position;
	}
	
	//------------------------------------------------------------
	//外部から揺らすための処理
	//シェイクとの違いはアルゴリズムの違いシェイクランダムで動く
	//------------------------------------------------------------
	public void SetRumble(float duration, float power)
	{
		this.rumbleOn_ = true;
		this.rumbleEndTime_ = Time.time + duration;
		this.rumblePower_ = power;
	}
	
	//アクティブになったときの処理
	private void OnEnable() 
	{
		this.cameraPosition_ = Camera.main.transform.position;
	}
	
	#region UNITY_EDITOR以外
	private void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		this.pinching_ = true;
	}
	
	private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		// With zoomSpeed_ 0.001, a delta of 100 lowers zoomAmount_ by 0.1, and the next Update
		// clamps the result.
		this.zoomAmount_ -= this.zoomSpeed_ * delta;
	}
	
	private void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		this.pinching_ = false;
	}
	
	#endregion
}
