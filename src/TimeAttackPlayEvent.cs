/*
 * Runs the HUD and enemy pooling for a timed gold-collecting dungeon run. Awake loads gold
 * thresholds into a queue and spawns the title effect, and Start shows the full countdown with
 * zero gold. SetTime(true) waits for the dungeon's start delay before Update begins refreshing the
 * countdown. Each write to CurrentDropGold clamps the total, fires the title for the next reached
 * threshold and restarts a count-up of the gold label. LoadCharacterPooling preloads the
 * configured enemies, inactive, into the character pool before advancing the loading state, and
 * IsTimeOver compares the dungeon's shared PlayTime with the total time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeAttackPlayEvent : MonoBehaviour {
	
	public RespawnCharacterPair[] respawnCharacterPairGroup;
	
	public UILabel timeLabel;
	
	public UILabel goldLabel;
	public GameObject timeAttackEffect;
	
	private UITimeAttackEffect timeAttackTitleFrame;
	
	/// <summary>
	/// Gold thresholds in table order; the head is removed and passed to the title frame when the
	/// total reaches it.
	/// </summary>
	public Queue<int>		goldCountQueue = new Queue<int>();
	
	public float m_fPlayTotalTime = 90.0f;
	public float m_fPlayAlarmTime = 10.0f;
	
	private int originalGoldValue;
	private int currentDropGold;
	
	private bool m_bStartPlayTime;
	
	private bool eventDungeonUIPanelLoadComplete;
	
	public Color[] textColor;
	/// <summary>
	/// Indexes into textColor: Type_White is 0 and Type_Red is 1, so textColor needs at least two
	/// entries by the time the alarm time is reached.
	/// </summary>
	private enum ColorIndex
	{
		Type_None	= -1,
		
		Type_White,
		
		Type_Red,
		
		Type_End,
	};
	
	/// <summary>
	/// Stays false until the timer has started, then turns true once the dungeon's PlayTime exceeds
	/// m_fPlayTotalTime.
	/// </summary>
	public bool IsTimeOver
	{
		get
		{
			if (m_bStartPlayTime)
			{
				if (DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime > m_fPlayTotalTime )
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	public bool EventDungeonUIPanelLoadComplete {
		get { return eventDungeonUIPanelLoadComplete; }
	}

	private void OnDestroy()
	{
		respawnCharacterPairGroup = null;
		
		timeLabel = null;
		
		goldLabel = null;
		timeAttackEffect = null;
		timeAttackTitleFrame = null;
		goldCountQueue = null;
	}
	
	private void Awake()
	{
		List<int> goldCountList;
		// Thresholds are queued in list order, and the setter only ever peeks at the head, so this
		// order decides which threshold is tested next.
		if(TimeAttackScoreTableManager.Instance.GetTable(out goldCountList))
		{
			for(int i=0; i < goldCountList.Count; i++)
			{
				goldCountQueue.Enqueue(goldCountList[i]);
			}
		}
		
		// Without a title effect prefab no titles are shown, and the setter never dequeues
		// thresholds.
		if(null != timeAttackEffect)
		{
			GameObject obj = NGUITools.AddChild(DungeonSceneScriptManager.Instance.m_UIAc, timeAttackEffect, true, true);
			timeAttackTitleFrame = obj.GetComponent< UITimeAttackEffect >();
		}
		
		eventDungeonUIPanelLoadComplete = true;
	}
	
	void Start () {
		currentDropGold = 0;
		SetTimerText();
		goldLabel.text = string.Format("{0:n0}", currentDropGold);
	}
	
	public void SetTime( bool isSwitch )
	{
		if(isSwitch)
		{
			// The coroutine polls the dungeon's start-delay flag each frame and starts the timer
			// only once it turns true.
			StartCoroutine("WaitDelayTime");
		}
		else
		{
			m_bStartPlayTime = false;
			timeLabel.text = string.Format(	"{0:D2} : {1:D2} : {2:D2}", 0, 0, 0);
		}
	}
	
	IEnumerator WaitDelayTime()
	{
		while(!DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.StartDelayTime)
		{
			yield return null;
		}
		m_bStartPlayTime = true;
	}
	
	public int CurrentDropGold{
		
		get { return currentDropGold; }
		
		// The previously shown total is kept so AddGoldText can count up from it to the new value.
		set { originalGoldValue = currentDropGold;
			currentDropGold = value;
			currentDropGold = Mathf.Clamp(currentDropGold, 0, ClientDataManager.Instance.OwnDropGoldMax);
			
			// Only one threshold is checked per write: a jump past two thresholds fires the first
			// now and the second on a later write.
			if(0 < goldCountQueue.Count)
			{
				int titleValue = goldCountQueue.Peek();
				if(currentDropGold >= titleValue)
				{
					if(null != timeAttackTitleFrame)
					{
						timeAttackTitleFrame.TitleInit(goldCountQueue.Dequeue());
					}
				}
			}
			
			// Restarting by name stops an unfinished count-up, and the new one continues from the
			// old total.
			StopCoroutine("AddGoldText");
			StartCoroutine("AddGoldText");
		}
	}
	
	private void SetTimerText()
	{
		// Remaining time is clamped to the range 0 to total; e.g. a total of 90 and a PlayTime of
		// 15.375 give 74.625, shown as 01 : 14 : 62.
		float waitTime = Mathf.Clamp(m_fPlayTotalTime - DungeonSceneScriptManager.Instance.m_DungeonPlayEvent.PlayTime, 0.0f, m_fPlayTotalTime);
		
		int time_minute	= ( int )( waitTime / 60 );
		int time_second	= ( int )( ( waitTime ) % 60 );
		// Hundredths of a second, 0 to 99, taken from the fraction left after removing whole
		// minutes and seconds.
		int time_msecond = (( int )((waitTime - time_minute*60 - time_second)*100));
		
		timeLabel.text =
			string.Format(	"{0:D2} : {1:D2} : {2:D2}", 
			time_minute, time_second, time_msecond );

		// The equality check avoids reassigning the red color on every frame once the remaining
		// time is at or below the alarm time.
		if(waitTime <= m_fPlayAlarmTime)
		{
			if(!timeLabel.color.Equals(textColor[(int)ColorIndex.Type_Red]))
			{
				timeLabel.color = textColor[(int)ColorIndex.Type_Red];
			}	
		}
	}
	
	IEnumerator AddGoldText()
	{
		// Adds one per step and waits about one frame's delta time between steps, so counting from
		// 0 to 500 takes 500 steps.
		while(!originalGoldValue.Equals(currentDropGold))
		{
			originalGoldValue++;
			goldLabel.text = string.Format("{0:n0}", originalGoldValue);
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}
	
	public void CloseTimeAttack()
	{
		if(null != timeAttackTitleFrame)
		{
			timeAttackTitleFrame.ClosePanel();
		}
		
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(m_bStartPlayTime)
		{
			SetTimerText();
		}
		
	}
	
	public void SetActive( bool isSwitch )
	{
		gameObject.SetActive( isSwitch );
	}
	
	public IEnumerator LoadCharacterPooling()
	{
		while(null == CharacterTableManager.Instance || !CharacterTableManager.Instance.IsLoadComplate)
		{
			yield return null;
		}
		
		CharacterTableManager.CTable characterTable = null;
		
		Magi.LoadAssetbundle.LoadPrefabComplateCB cb = null;
		
		// One load is requested per count of each respawn pair, e.g. a count of 3 requests three
		// instances of the same table entry; table IDs that are not found are skipped.
		for(int Respawncount = 0; Respawncount < respawnCharacterPairGroup.Length; Respawncount++)
		{
			for( int CharacterSetcount = 0; CharacterSetcount < respawnCharacterPairGroup[Respawncount].count; CharacterSetcount++ ) //mon count
			{
				if( CharacterTableManager.Instance.FindTable(respawnCharacterPairGroup[Respawncount].tableID, out characterTable) )
				{
					cb = new Magi.LoadAssetbundle.LoadPrefabComplateCB(LoadPrefabCompleteCB);
					// LoadPrefabCompleteCB reads param[0] as the team number and param[1] as the
					// elite flag, matching the order of these two arguments.
					CharacterManager.Instance.LoadFromTable(characterTable.id, System.Guid.NewGuid(), string.Empty, cb, (int)CharacterTeam.Type_Enemy, respawnCharacterPairGroup[Respawncount].isElit);
				}
			}
		}
		
		// Called after every load request has been issued.
		GameManager.Instance.LoadingWaitNextState();
	}
	
	private void LoadPrefabCompleteCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
	{
		// A failed load adds nothing to the pool.
		if( go == null )
		{
			return;
		}
		
		GameObject instanceGameObject = (GameObject)Instantiate( go );
		
		GameObject rootObject = CharacterManager.Instance.GetRootInstance();
		
		instanceGameObject.transform.parent = rootObject.transform;
		
		Character character = instanceGameObject.GetComponent< Character >();
		character.UID = uid;
		character.Name = name;
		// The table name must be numeric, because Convert.ToInt32 throws on any other string.
		character.tableID = System.Convert.ToInt32( tableName );
		character.teamType = (CharacterTeam) ( (int)param[0] );
		
		PlayerController playerController = character.GetComponent< PlayerController >();
		AICharacter aiController = character.GetComponent< AICharacter >();
		
		// Elite enemies get the stage's elite gold drop, all others its normal gold drop.
		if((bool) param[1])
		{
			character.DropGold = StageManager.Instance.stageTable.elitMob_Gold;
		}
		else
		{
			character.DropGold = StageManager.Instance.stageTable.normalMob_Gold;
		}
		
		CharacterManager.Instance.Battle_Enemy.Add( character );
		
		// Pooled enemies are driven by AI instead of player input, initialised and then
		// deactivated so they wait in the pool.
		playerController.enabled = false;
		aiController.enabled = true;
		
		character.InitCharacterState();
		
		character.SetActive( false );
		
		CharacterPoolManager.Instance.AddCharacterPool( character );
	}
}
