/*
 * Shows one HP gauge per boss respawn point during a boss attack. InitFrame binds gauges to
 * respawn points once. Each gauge stays covered, with a countdown driven by PatchManager's timer
 * event, until its point's character is the current boss. It then unsubscribes and starts showing
 * HP, which Update refreshes every frame. OnDestroy unsubscribes any gauges still waiting.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UIBossAttackGauge
{
	public UISlider gaugeSl;
	public UISprite attributeSp;
	public UILabel nameLb;
	public GameObject coverGroup;
	public UILabel coverTimerLb;

	RespawnPoint respawnPoint = null;
	int respawnTime;
	
	RandomTweenPosition tweenPos;
	
	public bool CheckEqualsRespawnCharacter(Character boss)
	{
		// Only Init sets respawnPoint, so this returns false before Init.
		return respawnPoint != null && respawnPoint.RespawnPointCharacter.Equals(boss);
	}

	public void Init(RespawnPoint point)
	{
		gaugeSl.value = 1f;
		
		if(gaugeSl.valueWidget != null)
			gaugeSl.valueWidget.text = string.Empty;
		
		nameLb.text = MagiStringUtil.GetReplaceString( 1119016, "#@Name@#", MagiStringUtil.GetString(point.RespawnPointCharacter.STable.destString) );
		
		attributeSp.spriteName = CharacterManager.Instance.GetCharacterAttributeSpriteName(point.RespawnPointCharacter.STable.type);
		
		respawnPoint = point;
		// The delay is rounded to whole ticks, so 4.6 becomes 5.
		respawnTime = Mathf.RoundToInt(point.respawnDelayTime);
		
		coverGroup.SetActive(true); // 초기에 소환되는 보스의 경우에 일정 시간동안 가린다.
		
		coverTimerLb.text = MagiStringUtil.GetReplaceString(2420017, "#@value@#", respawnTime.ToString());
		
		tweenPos = gaugeSl.gameObject.GetComponent< RandomTweenPosition >();
		
		// OnRespawnTimer or OnRelease removes this subscription. Removing with a new delegate
		// works because delegates to the same method on the same object compare equal.
		PatchManager.Instance.onTimer += new PatchManager.OnTimer(OnRespawnTimer);
	}
	
	void OnRespawnTimer()
	{
		// Counts down by one per tick and stops at 0.
		respawnTime = Mathf.Clamp(respawnTime - 1, 0, respawnTime);
		
		coverTimerLb.text = (respawnTime == 0 ? string.Empty : MagiStringUtil.GetReplaceString(2420017, "#@value@#", respawnTime.ToString()));
		
		// The cover lifts only when the point's character is the current boss, which can happen
		// after the countdown label is already empty.
		if(respawnPoint.RespawnPointCharacter.Equals(CharacterManager.Instance.Boss))
		{
			coverGroup.SetActive(false);
			
			UpdateGauge();
			
			PatchManager.Instance.onTimer -= new PatchManager.OnTimer(OnRespawnTimer);
		}
	}
	
	public void UpdateGauge()
	{
		// No HP is shown while covered or before Init. For example, 3000 of 12000 HP gives a value
		// of 0.25.
		if(coverGroup.activeSelf) return;
		if(respawnPoint == null) return;
		
		int currentHp = respawnPoint.RespawnPointCharacter.HP;
		int maxHp = respawnPoint.RespawnPointCharacter.maxHP;
		
		gaugeSl.value = (float)currentHp / (float)maxHp;
		
		if(gaugeSl.valueWidget != null)
			gaugeSl.valueWidget.text = MagiStringUtil.GetReplaceString(1119015, "#@value01@#", currentHp.ToString(), "#@value02@#", maxHp.ToString());
	}
	
	public void TweenPlay()
	{
		if(tweenPos != null)
			tweenPos.TweenPlay();
	}
	
	public void OnRelease()
	{
		if(PatchManager.Instance != null)
			PatchManager.Instance.onTimer -= new PatchManager.OnTimer(OnRespawnTimer);
	}
	
	~UIBossAttackGauge()
	{
		gaugeSl = null;
		attributeSp = null;
		nameLb = null;
		coverGroup = null;
		coverTimerLb = null;
		respawnPoint = null;
		tweenPos = null;
	}
}




public class BossAttackPlayEvent : MonoBehaviour
{
	
	public UIBossAttackGauge[] bossGaugeGroup;
	
	private bool isInitComplete = false;
	
	#region Unity Method
	
	// Use this for initialization
	void Awake()
	{
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update()
	{
		for(int i=0; i < bossGaugeGroup.Length; i++)
		{
			if(bossGaugeGroup[i] != null) bossGaugeGroup[i].UpdateGauge();
		}
	}
	
	#endregion Unity Method
	
	#region UI Common Method
	
	/// <summary>
	/// Runs once; later calls are ignored. It binds min(gauges, points) pairs, so 3 gauges and 2
	/// points leave the third gauge unbound, and that gauge's UpdateGauge returns early.
	/// </summary>
	public void InitFrame( List<RespawnPoint> respawnList )
	{
		if(isInitComplete) return;
		
		int bossCount = Mathf.Min(bossGaugeGroup.Length, respawnList.Count);
		
		for(int i=0 ; i < bossCount; i++ )
		{
			bossGaugeGroup[i].Init(respawnList[i]);
		}
		
		isInitComplete = true;
	}
	
	/// <summary>
	/// Plays the position tween on every gauge bound to this boss. Unbound gauges never match.
	/// </summary>
	public void TweenPlay(Character boss)
	{
		for(int i=0; i < bossGaugeGroup.Length; i++)
		{
			if( bossGaugeGroup[i].CheckEqualsRespawnCharacter(boss) )
			{
				bossGaugeGroup[i].TweenPlay();
			}
		}
	}
	
	public void SetActive(bool isSwitch)
	{
		gameObject.SetActive(isSwitch);
	}
	
	public void CloseFrame()
	{
		gameObject.SetActive(false);
	}
	#endregion UI Common Method
	
	/// <summary>
	/// Unsubscribes gauges still waiting on the timer, so the event holds no callbacks into this
	/// destroyed panel.
	/// </summary>
	void OnDestroy()
	{
		for(int i=0; i < bossGaugeGroup.Length; i++)
		{
			if(bossGaugeGroup[i] != null) bossGaugeGroup[i].OnRelease();
		}
		
		bossGaugeGroup = null;
	}
}
