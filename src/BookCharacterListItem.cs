/*
 * Builds one tier section of the character book. Characters are grouped by evolution group in
 * first-seen order, each group gets one row of icons stacked downward, and SetFrame returns the
 * section height for placing what follows. GetEvolutionGroup then serves the grouped lists by
 * group id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BookCharacterListItem : MonoBehaviour
{
	private const float GROUP_ORIGINAL_POS = 118f;
	private const float GROUP_ADD_POS = 160f;
	private const float CORRECTION_VALUE = 110f;

	public UILabel titleLb;
	public UILabel helpTextLb;

	public GameObject iconItem;

	private Dictionary<int, List<CharacterTableManager.CTable>> collectionGroup;

	public float SetFrame( int tierID, List<CollectionListTableManager.CharacterCollectionTable> tableList )
	{
		if( titleLb != null )
		{
			// Tier 0 uses its own string ids; other tiers offset a base id, so tier 2 reads title
			// 1006309 and help 1006316.
			titleLb.text = MagiStringUtil.GetString( tierID.Equals(0) ? 1006304 : 1006307+tierID );
		}
		
		if( helpTextLb != null )
		{
			helpTextLb.text = MagiStringUtil.GetString( tierID.Equals(0) ? 1006306 : 1006314+tierID );
		}

		collectionGroup = new Dictionary<int, List<CharacterTableManager.CTable>>();

		List<int> evolutionGroup = new List<int>();

		// The dictionary keeps each group's characters in input order, and evolutionGroup records
		// group ids in the order first met, which fixes the row order.
		for( int _i=0; _i<tableList.Count; _i++ )
		{
			if( collectionGroup.ContainsKey(tableList[_i].evolutionGroupID) )
			{
				collectionGroup[tableList[_i].evolutionGroupID].Add( tableList[_i].table );
			}
			else
			{
				collectionGroup.Add( tableList[_i].evolutionGroupID, new List<CharacterTableManager.CTable>() );
				collectionGroup[tableList[_i].evolutionGroupID].Add( tableList[_i].table );
				evolutionGroup.Add( tableList[_i].evolutionGroupID );
			}
		}

		GameObject _obj = null;
		PlayerItemList _list = null;

		UIEventListener _event = null;

		bool _result = false;
		
		for( int _i=0; _i<evolutionGroup.Count; _i++ )
		{
			_obj = NGUITools.AddChild(gameObject, iconItem);
			// Rows start 118 units down, then 160 more per row.
			_obj.transform.localPosition = Vector3.down*(GROUP_ORIGINAL_POS+(_i*GROUP_ADD_POS));

			_list = _obj.GetComponent<PlayerItemList>();

			for( int _j=0; _j<collectionGroup[evolutionGroup[_i]].Count; _j++ )
			{
				// Characters beyond the row's slot count are not shown.
				if( _list.m_vItem.Length > _j )
				{
					_list.m_vItem[_j].SetItem( collectionGroup[evolutionGroup[_i]][_j], 1);
					_list.m_vItem[_j].gameObject.SetActive(true);

					_result = ClientDataManager.Instance.CheckBook_Info_Exist(collectionGroup[evolutionGroup[_i]][_j].id);

					if( _result )
					{
						// new icon
						_list.m_vItem[_j].SetNew( ClientDataManager.Instance.CheckBookNew(collectionGroup[evolutionGroup[_i]][_j].id));
					}

					// select group
					_list.m_vItem[_j].SetSelectGroup(!_result);

					// The listener is added only when the slot has none, so the click handler is
					// not attached twice.
					if( _list.m_vItem[_j].gameObject.GetComponent<UIEventListener>() == null )
					{
						_event = _list.m_vItem[_j].gameObject.AddComponent<UIEventListener>();
						_event.onClick += LobbySceneScriptManager.Instance.m_BookEvent.OnCharacterIconClick;
					}
				}
			}
		}

		// Height is 118 + 110 + 160 per extra row: three groups give 548, and zero groups give 68.
		return GROUP_ORIGINAL_POS+CORRECTION_VALUE+(GROUP_ADD_POS*(evolutionGroup.Count-1));
	}

	public bool GetEvolutionGroup( int evoID, out List<CharacterTableManager.CTable> list )
	{
		list = null;

		// Before SetFrame no groups exist, so this returns false with a null list.
		if( collectionGroup == null )
		{
			return false;
		}
		
		return collectionGroup.TryGetValue( evoID, out list );
	}

	private void OnDestroy()
	{
		titleLb = null;
		helpTextLb = null;

		iconItem = null;

		collectionGroup = null;
	}
}
