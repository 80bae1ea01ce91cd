/*
 * Fills one arena list row in one of three layouts. A top ranker row shows a tier icon and an info
 * button, a reward row shows a rank range and its reward amount, and a tier row shows a threshold
 * with its icon and name. Colors come from the textColor array on the lobby's ArenaEvent. A ranker
 * row's info button calls back into that ArenaEvent, which reads RankerInfo from the row.
 */
using UnityEngine;
using Magi;
using Kakera;

public class ArenaListItem : MonoBehaviour {
	public UISprite m_Bg_Sp = null;
	
	public UILabel m_Rank_Title_Lb = null;
	
	public UISprite m_Icon_Sp = null;
	public UILabel m_Name_Lb = null;
	public UILabel m_Lv_Lb = null;
	
	public UISprite m_Rank_Sp = null;
	public UILabel m_Rank_Value_Lb = null;
	
	public UILabel m_Count_Lb = null;
	
	public UIEventListener informationButton = null;
	
	private ClientDataManager.Arena_Ranker_Info rankerInfo = null;
	public ClientDataManager.Arena_Ranker_Info RankerInfo {
		get {
			return rankerInfo;
		}
	}
	
	/// <summary>
	/// Rank 1 gets the special color and every other rank the normal one, with the same title
	/// format. If no tier matches the ranker's arena point, it returns before the name, level, icon
	/// and RankerInfo are set, and the button stays as it was.
	/// </summary>
	public void TopRankerItemInit( ClientDataManager.Arena_Ranker_Info rankerInfo, int ranking, bool isSwitch ) {
		m_Bg_Sp.gameObject.SetActive( isSwitch );
		
		switch( ranking ) {
		case 1:
			m_Rank_Title_Lb.text 	= MagiStringUtil.GetReplaceString( 1120005, "#@Rank@#", ranking.ToString( ) );
			m_Rank_Title_Lb.color 	= LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Special ];
			m_Name_Lb.color 		= LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Special ];
			
			m_Rank_Value_Lb.color 	= LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Special ];
			break;
		default:
			m_Rank_Title_Lb.text 	= MagiStringUtil.GetReplaceString( 1120005, "#@Rank@#", ranking.ToString( ) );
			m_Rank_Title_Lb.color 	= LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Normal ];
			m_Name_Lb.color 		= LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Normal ];
			
			m_Rank_Value_Lb.color 	= LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Normal ];
			break;
		}
		
		PvpTierTableManager.STable pvpTierTable = new PvpTierTableManager.STable( );
		if( false == PvpTierTableManager.Instance.FindPvpTierTable_Point( rankerInfo.nArenaPoint, out pvpTierTable ) ) {
			return;
		}
		
		m_Name_Lb.text 		    = rankerInfo.wszNickName;
		m_Lv_Lb.text 		    = MagiStringUtil.GetReplaceString( 1120006, "#@value@#", rankerInfo.nAccountLevel.ToString( ) );
		m_Rank_Sp.spriteName 	= pvpTierTable.szIconName;
		// Uses group separators, so for example 12345 shows as 12,345 under an English culture.
		m_Rank_Value_Lb.text 	= string.Format( "{0:n0}", rankerInfo.nArenaPoint );
		this.rankerInfo 		= rankerInfo;
		
		// Your own row hides the button; every other row gets one more onClick handler on each
		// call.
		if( rankerInfo.accID == ClientDataManager.Instance.OwnAccID ) {
			informationButton.gameObject.SetActive( false );
		} else {
			informationButton.onClick += LobbySceneScriptManager.Instance.m_ArenaEvent.OnClickInformationButton;
			informationButton.gameObject.SetActive( true );
		}
		
	}
	
	/// <summary>
	/// Odd indices show the background, so rows alternate. nType 1 shows only nMax in the special
	/// color, 2 a min-max range in the special color, and 3 the same range in the normal color;
	/// other types keep the prefab's title.
	/// </summary>
	public void RewardInfoItemInit( PvpRewardTableManager.STable pvpRewardTable, int count ) {
		m_Bg_Sp.gameObject.SetActive( count % 2 == 1 );
		
		switch( pvpRewardTable.nType ) {
		case 1:
			m_Rank_Title_Lb.color = LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Special ];
			m_Rank_Title_Lb.text = MagiStringUtil.GetReplaceString( pvpRewardTable.nRankString, "#@value00@#", pvpRewardTable.nMax.ToString( ) );
			break;
		case 2:
			m_Rank_Title_Lb.color = LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Special ];
			m_Rank_Title_Lb.text = MagiStringUtil.GetReplaceString( pvpRewardTable.nRankString, "#@value00@#", pvpRewardTable.nMin.ToString( ),
								"#@value01@#", pvpRewardTable.nMax.ToString( ) );
			break;
		case 3:
			m_Rank_Title_Lb.color = LobbySceneScriptManager.Instance.m_ArenaEvent.textColor[ ( int )ArenaEvent.ColorIndex.Type_Normal ];
			m_Rank_Title_Lb.text = MagiStringUtil.GetReplaceString( pvpRewardTable.nRankString, "#@value00@#", pvpRewardTable.nMin.ToString( ),
								"#@value01@#", pvpRewardTable.nMax.ToString( ) );
			break;
		}
		
		RewardTableManager.STable rewardTable = new RewardTableManager.STable( );
		
		// The count label stays unchanged when the reward ID isn't found.
		if( RewardTableManager.Instance.FindRewardTable( pvpRewardTable.nRewardID, out rewardTable ) ) {
			m_Count_Lb.text = MagiStringUtil.GetReplaceString( 1120028, "#@value@#", rewardTable.nItemTypeValue.ToString( ) );
		}
	}
	
	/// <summary>
	/// Tier 1 shows one above its max point with its own string, for example nMaxpoint 999 gives
	/// 1000. All other tiers, 7 and 8 included, show nMinpoint.
	/// </summary>
	public void RankInfoItemInit( PvpTierTableManager.STable pvpTierTable, int count ) {
		m_Bg_Sp.gameObject.SetActive( count % 2 == 1 );
		
		switch( pvpTierTable.nTier ) {
		case 1:
			m_Rank_Title_Lb.text = MagiStringUtil.GetReplaceString( 1120030, "#@value@#", ( pvpTierTable.nMaxpoint + 1 ).ToString( ) );
			break;
		case 7:
		case 8:
			m_Rank_Title_Lb.text = MagiStringUtil.GetReplaceString( 1120029, "#@value@#", pvpTierTable.nMinpoint.ToString( ) );
			break;
		default:
			m_Rank_Title_Lb.text = MagiStringUtil.GetReplaceString( 1120029, "#@value@#", pvpTierTable.nMinpoint.ToString( ) );
			break;
		}
		
		m_Rank_Sp.spriteName = pvpTierTable.szIconName;
		m_Rank_Value_Lb.text = MagiStringUtil.GetString( pvpTierTable.nStringID );
	}

	void OnDestroy(  ) {
		m_Bg_Sp = null;

		m_Rank_Title_Lb = null;

		m_Icon_Sp = null;
		m_Name_Lb = null;
		m_Lv_Lb = null;

		m_Rank_Sp = null;
		m_Rank_Value_Lb = null;

		m_Count_Lb = null;

		informationButton = null;

		rankerInfo = null;
	}
}
