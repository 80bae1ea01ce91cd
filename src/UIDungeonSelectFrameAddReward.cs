/*
 * Builds the scrolling list of extra rewards for a stage. SetList clears the grid, fetches the
 * stage's reward pairs, adds enough copies of the item prefab to hold them and puts one icon in
 * each slot: a character icon, a gear icon, or a goods icon with its amount, by reward type.
 * ResetPosList then lays out the grid and scrolls the view back to the start.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UIDungeonSelectFrameAddReward 
{
    public UILabel titleLb;

    public UIScrollView view;
    public UIGrid grid;
    public UIScrollBar scrollBar;

    public UICharacterIcon uiCharacterRewardIcon;
    public UIGearIcon uiGearRewardIcon;
    public UIGoodsIcon uiGoodsRewardIcon;    
    public GameObject item;

    public void InitText()
    {
        titleLb.text = MagiStringUtil.GetString(2002010);
    }

    public void SetList( int stageID )
    {
        DeleteItem();

        List<GoodsManager.GoodsPair> pairList = new List<GoodsManager.GoodsPair>();
        if( StageRewardTableManager.Instance.FindStageRewardList( stageID, ref pairList ) )
        {
            // Collects the slots of all added copies in order; reward i goes into slot i.
            List<GameObject> itemList = new List<GameObject>();
            GameObject newObj = null;
            PlayerItemList uiList = null;

            //item 하나에 item list을 최대한 채운다
            int add = pairList.Count / item.GetComponent<PlayerItemList>().GetObjectItemList.Count + 1;
            // add is the reward count divided by the slots in one item copy, plus one. Example: 5
            // slots and 7 rewards give 2 copies with 10 slots; 10 rewards give 3 copies, the last
            // one empty.
            for( int i = 0; i < add; ++i )
            {
                newObj = NGUITools.AddChild( grid.gameObject, item );
                uiList = newObj.GetComponent<PlayerItemList>();
                itemList.AddRange( uiList.GetObjectItemList );            
            }

            for( int i = 0; i < itemList.Count; ++i )
            {
                // Slots left after the last reward stay empty.
                if( pairList.Count <= i ) break;

                switch( pairList[ i ].type )
                {
                    case ItemType.Type_Character_Reward :
                        if( uiCharacterRewardIcon != null )
                        {
                            CharacterTableManager.CTable table;
                            // Here value is a table ID; a character or gear reward not found in
                            // its table leaves the slot empty.
                            if( CharacterTableManager.Instance.FindTable( pairList[ i ].value, out table ) )
                            {
                                newObj = NGUITools.AddChild( itemList[ i ], uiCharacterRewardIcon.gameObject );
                                UICharacterIcon icon = newObj.GetComponent<UICharacterIcon>();
                                icon.SetItem( table );
                            }
                        }
                        break;
                    case ItemType.Type_Gear_Reward :
                        if( uiGearRewardIcon != null )
                        {
                            ItemTableManager.STable table;
                            if( ItemTableManager.Instance.FindTable( pairList[ i ].value, out table ) )
                            {
                                newObj = NGUITools.AddChild( itemList[ i ], uiGearRewardIcon.gameObject );
                                UIGearIcon icon = newObj.GetComponent<UIGearIcon>();
                                icon.SetItem( table );
                            }
                        }
                        break;
                    default :
                        // Any other type is a goods sprite with value used as the amount.
                        if( uiGoodsRewardIcon != null )
                        {
                            newObj = NGUITools.AddChild( itemList[ i ], uiGoodsRewardIcon.gameObject );
                            UIGoodsIcon icon = newObj.GetComponent<UIGoodsIcon>();
                            icon.SetItem( GoodsManager.Instance.GetSpriteName( pairList[ i ].type ),
                                          string.Format( "x{0:n0}", pairList[ i ].value ) );
                        }
                        break;
                }
            }

            ResetPosList();
        }
    }

    void DeleteItem()
    {
        // Walking from the last child down keeps the remaining indices valid even if destroying a
        // child detaches it at once.
        int i = grid.transform.childCount;
        if( i <= 0 ) return;

        for( int j = i - 1; j >= 0; --j )
        {
            Transform trans = grid.transform.GetChild( j );
            if( trans == null ) continue;
            NGUITools.Destroy( trans.gameObject );
        }
    }

    void ResetPosList()
    {    
        // Zeroes the spring target so a spring on the view heads for the origin rather than an old
        // target.
        SpringPanel spaneler = view.GetComponent<SpringPanel>();
        if( spaneler )
        {    
            Vector3 v = spaneler.target;
            v.Set( 0f, 0f, 0f );
            spaneler.target = v;
        }
        grid.Reposition();
        // The scroll bar and view are reset only after Reposition has laid out the new items.
        scrollBar.value = 0;
        view.UpdatePosition();
    }    

    ~UIDungeonSelectFrameAddReward()
    {
        titleLb = null;
        view = null;
        grid = null;
        scrollBar = null;
        item = null;
        uiCharacterRewardIcon = null;
        uiGearRewardIcon = null;
        uiGoodsRewardIcon = null;
    }
}
