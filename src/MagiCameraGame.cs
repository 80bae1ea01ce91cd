/*
 * Drives the main camera during a stage. Each Update, unless a manager is missing or the game is
 * paused, places the camera for the stage category: at an offset from the active player, or from
 * the midpoint of living fighters in PVP_TEST. The NONE category leaves the camera alone. The
 * CameraMove overloads run scripted iTween paths, and CameraMoveComplete restores the category's
 * placement when a path ends. While a path runs, LateUpdate turns the camera toward cameraLookPos.
 * Slow motion with motion blur and a timed field-of-view zoom run on top of this, and each one
 * ends by itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagiCameraGame : MonoBehaviour
{
	public Vector3		negative_			= Vector3.zero;
	public Vector3		positive_			= Vector3.zero;
	public float 		midAirCameraClamp_	= 2.5f;	
	
	private bool 		isLookAt;
	
	private Vector3		cameraLookPos 		= Vector3.zero;
	/// <summary>
	/// Scales normalAddPosition_. The player-centred methods clamp it to 0.5 to 1.0, while
	/// SetArenaTestCamera overwrites it with a value from 1.2 to 2.0.
	/// </summary>
	private float		zoomAmount_   		= 1.0f;
	
	private Vector3		normalPosition_ 	= Vector3.zero;
	private Vector3		normalRotate_ 	= Vector3.zero;
	
	private float		normalFieldOfView;
	
	private Vector3		normalAddPosition_	= new Vector3(5.0f,7.0f,6.0f);
	private Vector3		addPosition_ 		= new Vector3(0.0f,7.0f,6.0f);
	
	private bool		motionBlurAndTimeScale_On_ 		= false;
	private float		motionBlurAndTimeScale_EndTime_	= 0.0f; 
	
	//サブプロパティ
	public float		SetNormalZoomAmount 	{ set { zoomAmount_ = value; } }
	public Vector3		SetNormalRotate 		{ set { normalRotate_ = value; this.transform.rotation = Quaternion.Euler(normalRotate_); } }
	public Vector3		SetNormalAddPosition 	{ set { normalAddPosition_ = value; } }
	public float		GetNormalFieldOfView	{ get { return this.normalFieldOfView; } }
	
	//初期化
	private void Awake()
	{
		MagiDebug.Log("MagiCameraGame.Awake");
		this.isLookAt = false;
		// CameraZoom returns to the field of view saved here, and the NONE case of
		// CameraMoveComplete returns to the saved position and rotation.
		this.normalFieldOfView = Camera.main.fieldOfView;
		this.normalPosition_ = this.gameObject.transform.position;
		this.normalRotate_ = this.gameObject.transform.rotation.eulerAngles;
	}
	
	//毎フレーム1回目の更新
	private void Update() 
	{
		if(CharacterManager.Instance == null)
			return;
		
		if(StageTableManager.Instance == null)
			return;
		
		if(GameManager.Instance != null && GameManager.Instance.GamePause)
			return;
		
		StageTableManager.Category category = StageTableManager.Category.NONE;
		if(StageManager.Instance.stageTable != null)
		{
			category = StageManager.Instance.stageTable.category;
		}
		
		switch(category)
		{
			case StageTableManager.Category.NONE:
				break;
			case StageTableManager.Category.TUTORIAL:
			case StageTableManager.Category.NORMAL:
			case StageTableManager.Category.INFINITE:
			case StageTableManager.Category.TIME_ATTACK:
			case StageTableManager.Category.BOSS_ATTACK:
				SetAdventureCamera();	//冒険の位置にカメラを固定する
				break;
			case StageTableManager.Category.PVP33:
				SetArenaCamera();	//アリーナ(3対3)の位置にカメラを固定する
				break;
			case StageTableManager.Category.PVP_TEST:
				SetArenaTestCamera();	//カメラを固定する
				break;
			case StageTableManager.Category.EXPEDITION:
				SetExpeditionCamera();	//遠征(PVP)の位置にカメラを固定する
				break;
		}
		
		// The end time is compared with realtimeSinceStartup because Time.time slows down with
		// timeScale. On expiry, timeScale goes back to 1 and fixedDeltaTime to 0.02. This check
		// does not run while the game is paused.
		if(this.motionBlurAndTimeScale_On_)
		{
			if(Time.realtimeSinceStartup > this.motionBlurAndTimeScale_EndTime_)
			{
				this.motionBlurAndTimeScale_On_ = false;
				Time.timeScale = 1.0f;
				Time.fixedDeltaTime = 0.02f * Time.timeScale;
				MotionBlur script = this.GetComponent<MotionBlur>();
				if(script != null)
				{
					script.enabled = false;
				}
			}
		}
	}
	
	//すべてのアップデートの終了段階
	private void LateUpdate()
	{
		// LateUpdate runs after every Update, so this look-at overrides the rotation that the
		// category methods reset in the same frame.
		if(this.isLookAt)
		{
			this.transform.LookAt(this.cameraLookPos);
		}
	}
	
	//-------------------------------------------------------------------
	//ダミー連動
	//-------------------------------------------------------------------
	public void CameraOnDummy(GameObject cameraDummy, UISectionCameraDummy uiDummy, bool isRelase = false)
	{
		// On release the parent is set to null, and Unity keeps the camera's current world pose.
		// Otherwise the camera becomes a child of cameraDummy and takes its local pose from
		// uiDummy.
		if(isRelase)
		{
			this.transform.parent = null;
		}
		else
		{
			this.transform.parent = cameraDummy.transform;
			this.transform.localRotation = Quaternion.Euler(uiDummy.rotation);
			this.transform.localPosition = uiDummy.position;
		}
	}
	
	//-------------------------------------------------------------------
	//親子関係
	//-------------------------------------------------------------------
	public void CameraOnChild(GameObject parent, Vector3 cameraPos, Vector3 cameraRotate, bool isRelase = false)
	{
		if(isRelase)
		{
			this.transform.parent = null;
		}
		else
		{
			this.transform.parent = parent.transform;
			this.transform.localRotation = Quaternion.Euler(cameraRotate);
			this.transform.localPosition = cameraPos;
		}
	}
	
	//-------------------------------------------------------------------
	//カメラ移動
	//-------------------------------------------------------------------
	public void CameraMove(GameObject lookObj, Vector3 cameraPos, Vector3 cameraRotate_)
	{
		// A zero rotation means look at lookObj once; isLookAt is not set, so the camera does not
		// keep tracking it. Equals is an exact comparison, so any nonzero value is treated as
		// Euler angles.
		if(cameraRotate_.Equals(Vector3.zero))
		{
			this.cameraLookPos = lookObj.transform.position;
			this.transform.LookAt(this.cameraLookPos);
		}
		else
		{
			this.transform.rotation = Quaternion.Euler(cameraRotate_);
		}
		this.transform.localPosition = cameraPos;
	}
	
	public void CameraMove(GameObject obj, MagiMecanimEvent mEvent)
	{
		iTween.Stop();
		
		Model model = obj.GetComponent<Model>();
		this.cameraLookPos = obj.transform.position;
		
		// Node offsets are scaled by the Model's scale and added to obj's position: node (0, 2,
		// -3), scale 2 and obj at (10, 0, 0) give (10, 4, -6). With fewer than two nodes an end
		// point finishes at once; otherwise the camera jumps to the first node.
		if(mEvent.cameraMove_.nodeCount < 2)
		{
			if(mEvent.cameraMove_.endPoint)
			{
				CameraMoveComplete();
				return;
			}
			
			this.transform.localPosition = mEvent.cameraMove_.nodeList[0] * model.scale + obj.transform.position;
		}
		else
		{
			List<Vector3> vec3List = new List<Vector3>();
			
			for(int i=0; i < mEvent.cameraMove_.nodeList.Count; i++)
			{
				vec3List.Add((mEvent.cameraMove_.nodeList[i] * model.scale) + obj.transform.position);
			}
			
			if(mEvent.cameraMove_.endPoint)
			{
				//エンドポイントなら移動が終わった時に検索終了関数を呼び出す
				iTween.MoveTo(this.gameObject, iTween.Hash("movetopath", false, 
					"path", vec3List.ToArray(),
					"speed", mEvent.cameraMove_.speed, 
					"easetype", mEvent.cameraMove_.nodeType,
					"oncomplete","CameraMoveComplete"));
			}
			else
			{
				iTween.MoveTo(this.gameObject, iTween.Hash("movetopath", false, 
					"path", vec3List.ToArray(),
					"speed", mEvent.cameraMove_.speed, 
					"easetype", mEvent.cameraMove_.nodeType));
			}
			
			// Look-at is only switched on for a real path. Its target is obj's position at the
			// time of the call and does not follow obj afterwards.
			isLookAt = true;
		}
		
	}
	
	/// <summary>
	/// A null obj, or a null or empty list, only stops tweens. Otherwise obj must carry a Model
	/// component, the camera looks at a point one Model scale above obj, and the path always ends
	/// in CameraMoveComplete.
	/// </summary>
	public void CameraMove(GameObject obj, List<Vector3> posList, float speed, iTween.EaseType nodeType = iTween.EaseType.linear)
	{
		iTween.Stop();
		
		if(obj == null)
			return;
		
		if(posList != null)
		{
			if(!posList.Count.Equals(0))
			{
				
				Model model = obj.GetComponent<Model>();
				this.cameraLookPos = obj.transform.position + (Vector3.up * model.scale);
				isLookAt = true;
				
				iTween.MoveTo(this.gameObject, iTween.Hash("movetopath", false, 
					"path", posList.ToArray(),
					"speed", speed, 
					"easetype", nodeType,
					"oncomplete","CameraMoveComplete"));
			}
		}
	}
	
	/// <summary>
	/// iTween calls this by its name string from the oncomplete option, so renaming it breaks the
	/// callback. TIME_ATTACK and BOSS_ATTACK have no case here and are repositioned by the next
	/// Update.
	/// </summary>
	public void CameraMoveComplete()
	{
		iTween.Stop();
		this.isLookAt = false;
		
		StageTableManager.Category category = StageTableManager.Category.NONE;
		if(StageManager.Instance.stageTable != null)
		{
			category = StageManager.Instance.stageTable.category;
		}
		
		switch(category)
		{
			case StageTableManager.Category.NONE:
				this.transform.position = normalPosition_;
				this.transform.rotation = Quaternion.Euler(normalRotate_);
				break;
			case StageTableManager.Category.TUTORIAL:
			case StageTableManager.Category.NORMAL:
			case StageTableManager.Category.INFINITE:
				SetAdventureCamera();	//冒険の位置にカメラを固定する
				break;
			case StageTableManager.Category.PVP33:
				SetArenaCamera();	//アリーナ(3対3)の位置にカメラを固定する
				break;
			case StageTableManager.Category.PVP_TEST:
				SetArenaTestCamera();	//カメラを固定する
				break;
			case StageTableManager.Category.EXPEDITION:
				SetExpeditionCamera();	//遠征(PVP)の位置にカメラを固定する
				break;
		}
	}
		
	/// <summary>
	/// Example: a player at (0, 0, 0), zoomAmount_ 0.5 and the default offset (5, 7, 6) put the
	/// camera at (2.5, 3.5, 3).
	/// </summary>
	private void SetAdventureCamera()
	{
		Vector3 basePoint = Vector3.zero;
		Character	character = null;
		character = CharacterManager.Instance.ActivePlayer;
		if(character == null)
			return;
		
		//カメラのズームかけてるから、ここでクランプしておく
		zoomAmount_ = Mathf.Clamp(zoomAmount_,0.5f,1.0f);
		
		basePoint = character.transform.position;

		
		addPosition_ = this.normalAddPosition_;
		Camera.main.transform.position = basePoint + (zoomAmount_ * addPosition_);
		this.transform.rotation = Quaternion.Euler(normalRotate_);		//変なことになる値が来た時に元の値に戻す
	}
	
	private void SetArenaCamera()
	{
		Vector3 basePoint = Vector3.zero;
		Character	character = null;
		character = CharacterManager.Instance.ActivePlayer;
		if(character == null)
			return;
		
		//カメラのズームかけてるから、ここでクランプしておく
		zoomAmount_ = Mathf.Clamp(zoomAmount_,0.5f,1.0f);
		
		basePoint = character.transform.position;

		
		addPosition_ = this.normalAddPosition_;
		Camera.main.transform.position = basePoint + (zoomAmount_ * addPosition_);
		this.transform.rotation = Quaternion.Euler(normalRotate_);		//変なことになる値が来た時に元の値に戻す
	}
	
	private void SetArenaTestCamera()
	{
		Vector3 basePoint = Vector3.zero;
		

		int charCount = 0;
		float high = 0;
		// Players count when CheckCharacterAlive is true, and enemies count when they are not in
		// the Death state. basePoint already includes the current character, so subtracting its
		// position gives the sum before it. high ends as the largest length of that running sum,
		// and it is 0 for the first character.
		for(int i=0; i<CharacterManager.Instance.Battle_Player.Count; ++i)
		{
			Character	character = CharacterManager.Instance.Battle_Player[i];
			if(character == null)
				continue;
			
			if(character.CheckCharacterAlive == false)
				continue;
			
			// キャラクターの位置をワールド空間における全体の中間点を算出
			basePoint += character.transform.position;
			
			//一番大きいキャラクターのサイズを取って来てどれだけズーム掛かるかを調べてる
			high = Mathf.Max(high, (basePoint - character.transform.position).magnitude);
			
			++charCount;
		}
		
		
		for(int i=0; i<CharacterManager.Instance.Battle_Enemy.Count; ++i)
		{
			Character	character = CharacterManager.Instance.Battle_Enemy[i];
			if(character == null)
				continue;
			
			if(character.GetState(Character.State.Death))
				continue;
			
			// キャラクターの位置をワールド空間における全体の中間点を算出
			basePoint += character.transform.position;
			
			//一番大きいキャラクターのサイズを取って来てどれだけズーム掛かるかを調べてる
			high = Mathf.Max(high, (basePoint - character.transform.position).magnitude);
			
			++charCount;
		}
		
		// When nobody is counted, the camera stays where it is, but the slow-motion expiry is
		// still checked.
		if(charCount.Equals(0))
		{
			if(this.motionBlurAndTimeScale_On_)
			{
				if(Time.realtimeSinceStartup > this.motionBlurAndTimeScale_EndTime_)
				{
					this.motionBlurAndTimeScale_On_ = false;
					Time.timeScale = 1.0f;
					Time.fixedDeltaTime = 0.02f * Time.timeScale;
					MotionBlur script = this.GetComponent<MotionBlur>();
					if(script != null)
					{
						script.enabled = false;
					}
				}
			}
			
			return;
		}
		
		// キャラクターの数で割る事でワールド空間における全体の中間点が出る
		basePoint = basePoint / charCount;
		
		// The clamped product is stored and feeds into the next frame. High 3 with zoom 1 gives
		// 2.0, and high 0 gives 1.2.
		zoomAmount_ = Mathf.Clamp(high * zoomAmount_, 1.2f, 2.0f);
		addPosition_ = this.normalAddPosition_;
		Camera.main.transform.position = basePoint + (zoomAmount_ * addPosition_);
		this.transform.rotation = Quaternion.Euler(normalRotate_);		//変なことになる値が来た時に元の値に戻す
	}
	
	/// <summary>
	/// Requires both an active player and an active enemy, but places the camera from the player
	/// alone, the same way SetAdventureCamera does.
	/// </summary>
	private void SetExpeditionCamera()
	{
		Vector3 basePoint = Vector3.zero;
		Character	activePlayer = null;
		Character	activeEnemy = null;
		
		activePlayer = CharacterManager.Instance.ActivePlayer;
		if(activePlayer == null)
			return;
		
		activeEnemy = CharacterManager.Instance.ActiveEnemy;
		if(activeEnemy == null)
			return;
		
		//カメラのズームかけてるから、ここでクランプしておく
		zoomAmount_ = Mathf.Clamp(zoomAmount_,0.5f,1.0f);
		
		basePoint = activePlayer.transform.position;

		
		addPosition_ = this.normalAddPosition_;
		Camera.main.transform.position = basePoint + (zoomAmount_ * addPosition_);
		this.transform.rotation = Quaternion.Euler(normalRotate_);		//変なことになる値が来た時に元の値に戻す
	}
	
	/// <summary>
	/// Example: duration 0.5 and timeScale 0.2 give fixedDeltaTime 0.004 and an end time 0.5 real
	/// seconds later. A second call replaces the end time.
	/// </summary>
	public void SetMotionBlurAndTimeScale(float duration, float timeScale)
	{
		Time.timeScale = timeScale;
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
		
		this.motionBlurAndTimeScale_On_ = true;
		this.motionBlurAndTimeScale_EndTime_ = Time.realtimeSinceStartup + duration;
		MotionBlur script = this.GetComponent<MotionBlur>();
		if(script != null)
		{
			script.enabled = true;
		}
	}
	
	/// <summary>
	/// The coroutine is started by its name string because StopCoroutine with a string only stops
	/// coroutines started that way. A new call cancels a zoom that is still running.
	/// </summary>
	public void SetCameraZoom(float directingCameraValue)
	{
		StopCoroutine("CameraZoom");
		StartCoroutine("CameraZoom",directingCameraValue);
	}
	
	private IEnumerator CameraZoom(float directingCameraValue)
	{
		// The target is normalFieldOfView times the value: 60 and 0.8 give 48, reached at 50
		// degrees per scaled second. Values below 1 narrow the view and then widen it back, and
		// values of 1 or more do the reverse. Between the two phases it waits for the active
		// player's attack motion to complete, or for 0.25 s when there is no active player.
		float zoomScale = this.normalFieldOfView * directingCameraValue;
		if(directingCameraValue < 1.0f)
		{
			while(Camera.main.fieldOfView > zoomScale)
			{
				Camera.main.fieldOfView -= Time.deltaTime * 50.0f;
				yield return null;
			}
			if(CharacterManager.Instance.ActivePlayer != null)
			{
				while(CharacterManager.Instance.ActivePlayer.CheckAttackMotionComplate == false)
				{
					yield return null;
				}
			}
			else
			{
				yield return new WaitForSeconds(0.25f);
			}
			while(Camera.main.fieldOfView < this.normalFieldOfView)
			{
				Camera.main.fieldOfView += Time.deltaTime * 50.0f;
				yield return null;
			}
		}
		else
		{
			while(Camera.main.fieldOfView < zoomScale)
			{
				Camera.main.fieldOfView += Time.deltaTime * 50.0f;
				yield return null;
			}
			if(CharacterManager.Instance.ActivePlayer != null)
			{
				while(CharacterManager.Instance.ActivePlayer.CheckAttackMotionComplate == false)
				{
					yield return null;
				}
			}
			else
			{
				yield return new WaitForSeconds(0.25f);
			}
			while(Camera.main.fieldOfView > this.normalFieldOfView)
			{
				Camera.main.fieldOfView -= Time.deltaTime * 50.0f;
				yield return null;
			}
		}	
		// Each step can overshoot by one frame's change, so the final value is set exactly here.
		Camera.main.fieldOfView = this.normalFieldOfView;
	}
}
