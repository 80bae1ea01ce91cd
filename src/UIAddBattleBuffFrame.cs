/*
 * Shows icons for the battle items active in the current game mode. Init moves the icon group to
 * the PvP or normal position, gathers the item types whose state is on, sorts them, and fills the
 * icon slots in that order. Slots with no item are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAddBattleBuffFrame : MonoBehaviour {
	public GameObject groupObj;
	public UISprite[] buffIconGroup;
	public Vector3 [] position;
	
	public void Init()	{
		switch(ClientDataManager.Instance.SelectGameMode) {
		case ClientDataManager.GameMode.ArenaMode:
		case ClientDataManager.GameMode.ExpeditionMode:
			// position is indexed by PosIndex, so it needs at least two entries: normal first,
			// then PvP.
			groupObj.transform.localPosition = position[(int)PosIndex.Type_PvP];
			break;
		default:
			groupObj.transform.localPosition = position[(int)PosIndex.Type_Normal];
			break;
		}
		List<BattleItemType> itemTypeList = new List<BattleItemType>();
		if(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Damage, ClientDataManager.Instance.SelectGameMode))
			itemTypeList.Add(BattleItemType.Type_Add_Damage);
		if(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Add_Defense, ClientDataManager.Instance.SelectGameMode))
			itemTypeList.Add(BattleItemType.Type_Add_Defense);
		if(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Command, ClientDataManager.Instance.SelectGameMode))
			itemTypeList.Add(BattleItemType.Type_Auto_Command);
		if(BattleItemManager.Instance.GetBattleItemState(BattleItemType.Type_Auto_Loop, ClientDataManager.Instance.SelectGameMode))
			itemTypeList.Add(BattleItemType.Type_Auto_Loop);

		// Sorts so the type with the larger enum value comes first.
		itemTypeList.Sort((BattleItemType a, BattleItemType b) => {
			return b.CompareTo(a);
		});

		for(int i = 0; i < buffIconGroup.Length; i ++)	{
			// For example, with two active items and four slots, slots 0 and 1 show icons and
			// slots 2 and 3 are hidden; items beyond the slot count are not shown.
			if(itemTypeList.Count <= i) {
				buffIconGroup[i].gameObject.SetActive(false);
			}
			else {
				SetBuffIcon(buffIconGroup[i], itemTypeList[i]);
			}
		}
	}

	private void SetBuffIcon(UISprite icon, BattleItemType type) {
		icon.spriteName = GetItemSpriteName(type);
		icon.gameObject.SetActive(true);
	}

	private string GetItemSpriteName(BattleItemType type) {
		switch(type) {
		case BattleItemType.Type_Add_Damage:
			return "icon_damge_up";

		case BattleItemType.Type_Add_Defense:
			return "icon_defense_up";

		case BattleItemType.Type_Auto_Command:
			return "icon_battle_command";

		case BattleItemType.Type_Auto_Loop:
			return "icon_battle_loop";
		}

		// A type with no mapping gets an empty sprite name.
		return string.Empty;
	}

	private void OnDestroy()	{
		groupObj = null;
		buffIconGroup = null;
	}

	private enum PosIndex	{
		Type_None = -1,
		Type_Normal = 0,
		Type_PvP,
		Type_End
	}
}
