/*
 * Shows the gear equipped on one character, looked up as enemy-team gear, in a row of slots that
 * each hold one item type. Awake clones a gear icon into every slot and adds a click listener, so
 * it must run before SetFrame. SetFrame clears all slots, places each found gear in the first slot
 * whose type matches, and locks the empty slots when the equipped count reaches a level-based cap.
 * The select glow is a single object that SetSelectGlow moves onto a slot of a given type.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class ArenaRankerTeamInfo_Gear : MonoBehaviour
{
    //==================================================================
    // Common
	/// 선택
	public GameObject gearSelectGlow;

	/// <summary>
	/// Each token pairs a slot object with its item type, icon and lock overlay; GetGearIconIndex
	/// and SetSelectGlow both stop at the first token of a matching type.
	/// </summary>
	public UIGearToken[] gearTokenGroup;
	
	/// 장비아이콘
	public GameObject gearIcon;
	//==================================================================

    #region INIT
    // Use this for initialization
    private void Awake()
    {
        //==================================================================
        // Common
		for( int _i=0; _i<gearTokenGroup.Length; _i++ )
		{
			// The icon prefab is cloned under the slot here and cached in uiGearIcon, which the
			// other methods read directly.
			GameObject _obj = NGUITools.AddChild( gearTokenGroup[_i].obj, gearIcon );
			gearTokenGroup[_i].uiGearIcon = _obj.GetComponent<UIGearIcon>();
			gearTokenGroup[_i].uiGearIcon.gameObject.SetActive(false);
			gearTokenGroup[_i].lockObj.SetActive(false);
			UIEventListener _clickEvent = gearTokenGroup[_i].obj.AddComponent<UIEventListener>();
			_clickEvent.onClick += OnItemClick;
		}
		
		SetSelectGlow(false);
        //==================================================================
    }
	#endregion
	
    #region Frame
    //==================================================================
	/// Sets the frame.
	/// info = 디센시아.
    public void SetFrame( ClientDataManager.Mon_Info info)
    {
        SetEquipGearInfo(info);
    }

    public void CloseFrame()
    {
    }
    //==================================================================
    #endregion

    #region Common
    //==================================================================
	/// Raises the item click event.
	public void OnItemClick( GameObject obj )
	{
		int _idx = 0;

		for( int _i=0; _i<gearTokenGroup.Length; _i++ )
		{
			if( gearTokenGroup[_i].obj.Equals(obj) )
			{
				_idx = _i;
				break;
			}
		}

		if( !gearTokenGroup[_idx].uiGearIcon.gameObject.activeSelf )
		{
			return;
		}

		if( gearTokenGroup[_idx].uiGearIcon.GetGearInfo.itemID.Equals(0) )
		{
            return;
		}
	}

	public void SetSelectGlow( bool isSwitch, ItemTableManager.ItemType type )
	{
		for( int _i=0; _i<gearTokenGroup.Length; _i++ )
		{
			// Only the first token of the type moves the glow; with no match the glow keeps its
			// last position but is still switched on or off below.
			if( gearTokenGroup[_i].type.Equals(type) )
			{
				gearSelectGlow.transform.localPosition = gearTokenGroup[_i].obj.transform.localPosition;
				break;
			}
		}

		gearSelectGlow.SetActive(isSwitch);
	}
	
	public void SetSelectGlow( bool isSwitch )
	{
		gearSelectGlow.SetActive(isSwitch);
	}

	private void SetEquipGearInfo(ClientDataManager.Mon_Info info)
	{
		ClearGearTokenGroup();

		// One slot per ten levels plus one, capped by ItemEquipMax: level 25 gives 1+2 = 3, and
		// level 0 gives 1.
		int _equipItemMax = Mathf.Clamp( 1+( info.nLevel/10 ), 1, ClientDataManager.Instance.ItemEquipMax );

		int _equipCount = 0;
		int _gearIconIndex = 0;
		ClientDataManager.Gear_Info _gearInfo = null;
		for( int _i=0; _i<info.equipGearList.Count; _i++ )
		{
			// Gear ids the lookup cannot find are skipped and not counted.
			if( ClientDataManager.Instance.FindGearInfo( info.equipGearList[_i], out _gearInfo, CharacterTeam.Type_Enemy ) )
			{
				_gearIconIndex = GetGearIconIndex( _gearInfo.itemType );
				// A gear whose type has no slot still counts toward _equipCount though it is not
				// shown.
				if( _gearIconIndex > -1 )
				{
					gearTokenGroup[_gearIconIndex].uiGearIcon.SetItem( _gearInfo );
				}
				_equipCount++;
			}
		}

		// Only an exact match locks; the lock pass then covers every slot whose icon object is
		// inactive.
		if( _equipCount.Equals(_equipItemMax) )
		{
			SetEquipMaxLock();
		}
	}

	private void ClearGearTokenGroup()
	{
		for( int _i=0; _i<gearTokenGroup.Length; _i++ )
		{
			gearTokenGroup[_i].uiGearIcon.gameObject.SetActive(false);
			gearTokenGroup[_i].lockObj.SetActive(false);
		}
	}

	private void SetEquipMaxLock()
	{
		for( int _i=0; _i<gearTokenGroup.Length; _i++ )
		{
			if( !gearTokenGroup[_i].uiGearIcon.gameObject.activeSelf )
			{
				gearTokenGroup[_i].lockObj.SetActive(true);
			}
		}
	}

	private int GetGearIconIndex( ItemTableManager.ItemType type )
	{
		for( int _i=0; _i<gearTokenGroup.Length; _i++ )
		{
			if( gearTokenGroup[_i].type.Equals(type) )
			{
				return _i;
			}
		}
		// -1 tells SetEquipGearInfo to skip showing the gear.
		return -1;
	}
	
	private void LoadFrameComplateCB( string tableName, GameObject o, Guid uid, string name, params object[] param )
	{
		GameObject _obj = UnityEngine.Object.Instantiate (o) as GameObject;
		_obj.transform.parent = LobbySceneScriptManager.Instance.m_UIPopupAc.transform;
		_obj.transform.localPosition = Vector3.zero;
		_obj.transform.localScale = Vector3.one;
	}
    //==================================================================
    #endregion

    private void OnDestroy()
    {
        //==================================================================
        // Common Items
		gearSelectGlow = null;
		gearTokenGroup = null;
		gearIcon = null;
        //==================================================================
    }
}
