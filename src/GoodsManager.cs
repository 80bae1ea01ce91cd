/*
 * Keeps the player's count of each goods type in one dictionary on a scene-wide singleton, and
 * maps goods types to display text, sprite names, grades and tooltips. Server result hashtables
 * come in through SetEssenceInfo and SetRuneInfo, which overwrite a count, or through
 * AddGoodsInfo, which adds to it. All of these end in SetGoodsInfo or AddGoodsValue.
 * GetGoodsValue, CheckGoodsValue and GetGoodsList read the counts back. Instance is set only in
 * Awake, so it is null until a component has awakened. The remaining methods are stateless lookups
 * keyed by ItemType, sprite name or CharacterType, with localized text fetched from MagiStringUtil
 * by numeric id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MagicTower;

/// <summary>
/// グッズ管理クラス
/// </summary>
public class GoodsManager : MonoBehaviour
{
/// <summary>
/// インスタンス
/// </summary>
private static volatile GoodsManager instance_ = null;

/// <summary>
/// 静的インスタンス
/// </summary>
public static GoodsManager Instance
{
    // Returns whatever the last Awake stored, so it reads null before any GoodsManager has
    // awakened.
    get {
        return GoodsManager.instance_;
    }
}

/// <summary>
/// グッズ集
/// </summary>
private Dictionary<ItemType, int> goodsGroup = new Dictionary<ItemType, int>();

/// <summary>
/// 生成
/// </summary>
private void Awake(){
    // Each Awake overwrites the static reference without checking for an existing one, so with
    // several components the most recently awakened becomes Instance.
    GoodsManager.instance_ = this;
}

//-----------------取得----------------------

/// <summary>
/// 鉱石情報の設定
/// </summary>
/// <param name="result"></param>
public void SetEssenceInfo(Hashtable result){
    // Both values start at 0, and int.TryParse also writes 0 when parsing fails, so a missing or
    // unparsable key gives type 0 or count 0. For example,
    // {"essence_type":"5","essence_count":"x"} ends as SetGoodsInfo((ItemType)5, 0).
    int type = 0;
    int num = 0;
    // A key that is present but mapped to null makes ToString throw a NullReferenceException
    // before TryParse runs.
    if(result.ContainsKey("essence_type")){
        int.TryParse( result["essence_type"].ToString(), out type );
    }
    if(result.ContainsKey("essence_count")){
        int.TryParse( result["essence_count"].ToString(), out num );
    }
    // Replaces the stored count rather than adding to it, so the hashtable is taken as the
    // absolute total for that type.
    this.SetGoodsInfo((ItemType)type, num);
}
/// <summary>
/// 秘石情報の設定
/// </summary>
/// <param name="result"></param>
public void SetRuneInfo(Hashtable result){
    // Same parsing as SetEssenceInfo, but reads the rune keys; a missing or bad value again falls
    // back to 0.
    int type = 0;
    int num = 0;
    if(result.ContainsKey("rune_type")){
        int.TryParse( result["rune_type"].ToString(), out type );
    }
    if(result.ContainsKey("rune_count")){
        int.TryParse( result["rune_count"].ToString(), out num );
    }
    // Also an overwrite, so a rune count of 3 stored earlier becomes exactly the parsed value, not
    // 3 plus it.
    this.SetGoodsInfo((ItemType)type, num);
}
/// <summary>
/// グッズ情報の設定
/// </summary>
/// <param name="type"></param>
/// <param name="count"></param>
public void SetGoodsInfo(ItemType type, int count){
    // Inserts or replaces with no range check, so zero and negative counts are stored as given.
    if(this.goodsGroup.ContainsKey(type) == true){
        this.goodsGroup[type] = count;
    }else{
        this.goodsGroup.Add(type, count);
    }
}

/// <summary>
/// 指定アイテムの所持数を返す
/// </summary>
/// <param name="type">ItemType.</param>
public int GetGoodsValue(ItemType type){
    // An unknown type reads as 0, so a type that was never set cannot be told apart from one set
    // to 0.
    int value = 0;
    if(this.goodsGroup.ContainsKey(type) == true){
        value = this.goodsGroup[type];
    }
    return value;
}

/// <summary>
/// 報酬グッズ情報を登録
/// </summary>
/// <param name="result"></param>
public void AddGoodsInfo(Hashtable result){
    // Uses the reward keys with the same 0 fallback; a missing rewardValue adds nothing to an
    // existing count.
    int type = 0;
    int num = 0;
    if(result.ContainsKey("rewardType")){
        int.TryParse( result["rewardType"].ToString(), out type );
    }
    if(result.ContainsKey("rewardValue")){
        int.TryParse( result["rewardValue"].ToString(), out num );
    }
    // Unlike the Set methods, this adds the reward to the current count.
    this.AddGoodsValue((ItemType)type, num);
}
/// <summary>
/// For an existing type the value is added: a count of 30 plus 5 gives 35, and a negative value
/// subtracts. In C#'s default unchecked context, a sum past int.MaxValue wraps. For an absent type
/// the value becomes the first count through SetGoodsInfo, so adding 5 to nothing gives 5.
/// </summary>
public void AddGoodsValue(ItemType type, int value){
    if(this.goodsGroup.ContainsKey(type) == true){
        this.goodsGroup[type] += value;
    }else{
        this.SetGoodsInfo(type, value);
    }
}

/// <summary>
/// 指定されたグッズの量が足りているかを検証する
/// </summary>
/// <param name="type">判定するグッズの種類</param>
/// <param name="count">判定する量</param>
public bool CheckGoodsValue(ItemType type , int count){
    // A type that was never stored returns false even for a count of 0. GetGoodsValue would give 0
    // for that type, and 0 >= 0 would be true, so the two checks differ on unseen types.
    if( goodsGroup.ContainsKey( type ) ){
        return goodsGroup[ type ] >= count;
    }
    return false;
}

#region チュートリアル用
/// <summary>
/// 結果用報酬表示テキスト取得
/// </summary>
/// <returns></returns>
public string GetRewardGoodsValueText(ItemType itemType, int itemValue )
{
    // Currencies, runes and essences fill template 1003015 with a title string and the amount.
    // Gold fills 1003016 with the amount only. The three random-pack families fill a grade
    // template and ignore itemValue. Any other type gives an empty string. The {0:n0} format adds
    // group separators and drops decimals, so 12345 becomes "12,345" under an en-US culture.
    switch( itemType )
    {
        case ItemType.Type_Friend_Point:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003004),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_Expedition_Medal:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003014),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_Gold:
            // Gold's template takes only #@Value@#, with no #@Title@#.
            return MagiStringUtil.GetReplaceString(1003016,"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_Sword:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003001),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_Jewel:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003002),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_LOW_Power_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003010),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_LOW_Agility_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003011),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_LOW_Magica_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003012),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_MID_Power_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003031),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_MID_Agility_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003032),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_MID_Magica_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003033),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_HIGH_Power_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003034),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_HIGH_Agility_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003035),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_HIGH_Magica_Rune:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003036),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_LOW_Power_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003022),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_LOW_Agility_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003023),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_LOW_Magica_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003024),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_MID_Power_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003037),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_MID_Agility_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003038),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_MID_Magica_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003039),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_HIGH_Power_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003040),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_HIGH_Agility_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003041),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_HIGH_Magica_Essence:
            return MagiStringUtil.GetReplaceString(1003015,"#@Title@#",MagiStringUtil.GetString(1003042),"#@Value@#",string.Format("{0:n0}",itemValue));
        case ItemType.Type_Random_Character_Grade_3:
        case ItemType.Type_Random_Character_Grade_4:
        case ItemType.Type_Random_Character_Grade_5:
        case ItemType.Type_Random_Character_Grade_6:
            // The grade comes from GetRandomItemsGrade, so Type_Random_Character_Grade_5 fills
            // #@Grade@# with "5".
            return MagiStringUtil.GetReplaceString(1003020,"#@Grade@#",this.GetRandomItemsGrade(itemType).ToString());
        case ItemType.Type_Random_Item_Grade_2:
        case ItemType.Type_Random_Item_Grade_3:
        case ItemType.Type_Random_Item_Grade_4:
        case ItemType.Type_Random_Item_Grade_5:
        case ItemType.Type_Random_Item_Grade_6:
            // The item family includes a grade-2 case that the two character families lack.
            return MagiStringUtil.GetReplaceString(1003021,"#@Grade@#",this.GetRandomItemsGrade(itemType).ToString());
        case ItemType.Type_Random_Special_Character_Grade_3:
        case ItemType.Type_Random_Special_Character_Grade_4:
        case ItemType.Type_Random_Special_Character_Grade_5:
        case ItemType.Type_Random_Special_Character_Grade_6:
            return MagiStringUtil.GetReplaceString(1003055,"#@Grade@#",this.GetRandomItemsGrade(itemType).ToString());
        // Types with no case, such as Type_Random_Character, yield an empty string, which callers
        // may display as nothing.
        default:
            return string.Empty;
    }
}
/// <summary>
/// 特設ガチャの結果用報酬表示テキスト取得
/// </summary>
/// <param name="itemType"></param>
/// <param name="itemValue"></param>
/// <returns></returns>
public string GetSpecialEventGoodsValueText(ItemType itemType,int itemValue)
{
    // Random-pack types get a fixed label per family, with no grade and no amount. Every other
    // type, including Type_None, gets only the formatted amount.
    switch( itemType )
    {
        case ItemType.Type_Random_Character_Grade_3:
        case ItemType.Type_Random_Character_Grade_4:
        case ItemType.Type_Random_Character_Grade_5:
        case ItemType.Type_Random_Character_Grade_6:
            return  MagiStringUtil.GetString(1003006);
        case ItemType.Type_Random_Item_Grade_2:
        case ItemType.Type_Random_Item_Grade_3:
        case ItemType.Type_Random_Item_Grade_4:
        case ItemType.Type_Random_Item_Grade_5:
        case ItemType.Type_Random_Item_Grade_6:
            return  MagiStringUtil.GetString(1003005);
        case ItemType.Type_Random_Special_Character_Grade_3:
        case ItemType.Type_Random_Special_Character_Grade_4:
        case ItemType.Type_Random_Special_Character_Grade_5:
        case ItemType.Type_Random_Special_Character_Grade_6:
            return  MagiStringUtil.GetString(1003007);
        default:
            // For example, an itemValue of 1500 becomes "1,500" under an en-US culture.
            return  string.Format("{0:n0}",itemValue);
    }
}
/// <summary>
/// 指定したスプライト名を返す
/// </summary>
/// <param name="itemType"></param>
/// <returns></returns>
public string GetSpriteName(ItemType itemType){
    // These names are also the keys that GetTooltipText switches on for runes and essences, so
    // renaming one here must be matched there. LOW, MID and HIGH map to suffixes 01, 02 and 03.
    switch( itemType )
    {
        case ItemType.Type_Friend_Point:
            return "friend_point";
        case ItemType.Type_Expedition_Medal:
            return "expedition_medal";
        case ItemType.Type_Gold:
            return "gold_icon";
        case ItemType.Type_Sword:
            return "sword_icon";
        case ItemType.Type_Jewel:
            return "cash_icon";
        case ItemType.Type_LOW_Power_Rune:
            return "icon_rune_power_01";
        case ItemType.Type_MID_Power_Rune:
            return "icon_rune_power_02";
        case ItemType.Type_HIGH_Power_Rune:
            return "icon_rune_power_03";
        case ItemType.Type_LOW_Agility_Rune:
            return "icon_rune_speed_01";
        case ItemType.Type_MID_Agility_Rune:
            return "icon_rune_speed_02";
        case ItemType.Type_HIGH_Agility_Rune:
            return "icon_rune_speed_03";
        case ItemType.Type_LOW_Magica_Rune:
            return "icon_rune_magic_01";
        case ItemType.Type_MID_Magica_Rune:
            return "icon_rune_magic_02";
        case ItemType.Type_HIGH_Magica_Rune:
            return "icon_rune_magic_03";
        case ItemType.Type_LOW_Power_Essence:
            return "icon_power_essence_01";
        case ItemType.Type_MID_Power_Essence:
            return "icon_power_essence_02";
        case ItemType.Type_HIGH_Power_Essence:
            return "icon_power_essence_03";
        case ItemType.Type_LOW_Agility_Essence:
            return "icon_speed_essence_01";
        case ItemType.Type_MID_Agility_Essence:
            return "icon_speed_essence_02";
        case ItemType.Type_HIGH_Agility_Essence:
            return "icon_speed_essence_03";
        case ItemType.Type_LOW_Magica_Essence:
            return "icon_magic_essence_01";
        case ItemType.Type_MID_Magica_Essence:
            return "icon_magic_essence_02";
        case ItemType.Type_HIGH_Magica_Essence:
            return "icon_magic_essence_03";
        // Character packs share one icon for grades 3 and 4 and another for grades 5 and 6. All
        // special-character grades share a single icon.
        case ItemType.Type_Random_Character_Grade_3:
        case ItemType.Type_Random_Character_Grade_4:
            return "srore_icon_card_silver";
        case ItemType.Type_Random_Character_Grade_5:
        case ItemType.Type_Random_Character_Grade_6:
            return "srore_icon_card_gold";
        case ItemType.Type_Random_Special_Character_Grade_3:
        case ItemType.Type_Random_Special_Character_Grade_4:
        case ItemType.Type_Random_Special_Character_Grade_5:
        case ItemType.Type_Random_Special_Character_Grade_6:
            return "srore_icon_card_red";
        // Item packs split the same way: grades 2–4 use one icon and grades 5–6 another.
        case ItemType.Type_Random_Item_Grade_2:
        case ItemType.Type_Random_Item_Grade_3:
        case ItemType.Type_Random_Item_Grade_4:
            return "store_icon_call_s2";
        case ItemType.Type_Random_Item_Grade_5:
        case ItemType.Type_Random_Item_Grade_6:
            return "store_icon_call_s1";
        // Type_Random_Character and Type_Random_Gear fall here and get an empty name, though
        // GetItemName gives them a name.
        default:
            return string.Empty;
    }
}
/// <summary>
/// Maps each random-pack type to its numeric grade. Only the item family has grade 2. Any non-pack
/// type returns -1, which the grade templates would show as "-1" if such a type reached them.
/// </summary>
public int GetRandomItemsGrade(ItemType itemType)
{
    switch(itemType)
    {
        case ItemType.Type_Random_Item_Grade_2:
            return 2;
        case ItemType.Type_Random_Character_Grade_3:
        case ItemType.Type_Random_Item_Grade_3:
        case ItemType.Type_Random_Special_Character_Grade_3:
            return 3;
        case ItemType.Type_Random_Character_Grade_4:
        case ItemType.Type_Random_Item_Grade_4:
        case ItemType.Type_Random_Special_Character_Grade_4:
            return 4;
        case ItemType.Type_Random_Character_Grade_5:
        case ItemType.Type_Random_Item_Grade_5:
        case ItemType.Type_Random_Special_Character_Grade_5:
            return 5;
        case ItemType.Type_Random_Character_Grade_6:
        case ItemType.Type_Random_Item_Grade_6:
        case ItemType.Type_Random_Special_Character_Grade_6:
            return 6;
        default:
            return -1; 
    }
}
#endregion

//---------------------秘石、鉱石管理画面---------------------

/// <summary>
/// グッズのランク名の取得
/// </summary>
/// <param name="type"></param>
/// <returns></returns>
public string GetGoodsLevel(int type){
    // Compares the raw integer against two thresholds. 201 and above gives 1007303, 101–200 gives
    // 1007304, and 100 or below, including zero and negatives, gives 1007305. For example, 150 and
    // 200 both give 1007304.
    if(type > 200){
        return MagiStringUtil.GetString(1007303);
    }else if(type > 100){
        return MagiStringUtil.GetString(1007304);
    }else{
        return MagiStringUtil.GetString(1007305);                   
    }   
}
/// <summary>
/// リストのタイプに合わせたグッズリストの取得（所持数が０以上のものだけ）
/// </summary>
/// <param name="type"></param>
/// <returns></returns>
public bool GetGoodsList(UIGoodsManageFrame.ListType type, ref List<GoodsPair> goodsList){
    // The order here, HIGH, MID, LOW within Power, Agility, Magica, becomes the order of the
    // returned list.
    ItemType[] allRuneList = {  ItemType.Type_HIGH_Power_Rune,
                                ItemType.Type_MID_Power_Rune,
                                ItemType.Type_LOW_Power_Rune,
                                ItemType.Type_HIGH_Agility_Rune,
                                ItemType.Type_MID_Agility_Rune,
                                ItemType.Type_LOW_Agility_Rune,
                                ItemType.Type_HIGH_Magica_Rune,
                                ItemType.Type_MID_Magica_Rune,
                                ItemType.Type_LOW_Magica_Rune};
    ItemType[] allEssenceList = { ItemType.Type_HIGH_Power_Essence,
                                ItemType.Type_MID_Power_Essence,
                                ItemType.Type_LOW_Power_Essence,
                                ItemType.Type_HIGH_Agility_Essence,
                                ItemType.Type_MID_Agility_Essence,
                                ItemType.Type_LOW_Agility_Essence,
                                ItemType.Type_HIGH_Magica_Essence,
                                ItemType.Type_MID_Magica_Essence,
                                ItemType.Type_LOW_Magica_Essence};
    // The ListType value, cast to int, indexes this array: 0 selects runes and 1 selects essences.
    // Any other value throws IndexOutOfRangeException.
    ItemType[][] teamList = { allRuneList, allEssenceList };


    // The caller's list is cleared first, so earlier entries never survive into the result.
    goodsList.Clear();
    // Types absent from the dictionary are skipped, just as zero counts are.
    for(int i=0; i<teamList[(int)type].Length; i++){
        if(this.goodsGroup.ContainsKey(teamList[(int)type][i])){
            // Only exactly zero is excluded, so a negative stored count would still be listed.
            if(this.goodsGroup[teamList[(int)type][i]].Equals(0) == false){
                goodsList.Add(new GoodsPair(teamList[(int)type][i], this.goodsGroup[teamList[(int)type][i]]));
            }
        }
    }
    // Returns true when at least one type was added, so callers can tell an empty category without
    // checking Count.
    return !goodsList.Count.Equals(0);
}

/// <summary>
/// Pairs a goods type with its count at the moment the list was built. Because it is a struct
/// holding two value types, changing an entry does not change goodsGroup.
/// </summary>
public struct GoodsPair{
    public ItemType type;
    public int value;
    
    public GoodsPair(ItemType type, int value){
        this.type = type;
        this.value = value;
    }
}

//-------------キャラ強化用------------
/// <summary>
/// 属性によって鉱石をかえす
/// </summary>
/// <returns>The essence type.</returns>
/// <param name="type">CharacterType.</param>
/// <param name="materialType">MaterialType</param>
public ItemType GetEssenceType(CharacterType type, SkillPowerUpTableManager.MaterialType materialType){
    // Chooses the essence whose attribute matches the character type and whose tier matches the
    // material type. For example, MAGIC with Type_MID gives Type_MID_Magica_Essence. Any other
    // character type or material tier gives Type_None, and no rune type is ever returned.
    ItemType result;
    switch(type){
    case CharacterType.POWER : 
        if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_LOW)){
            result = ItemType.Type_LOW_Power_Essence;
        }else if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_MID)){
            result = ItemType.Type_MID_Power_Essence;
        }else if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_HIGH)){
            result = ItemType.Type_HIGH_Power_Essence;
        }else{
            result = ItemType.Type_None;
        }
        break;
    case CharacterType.MAGIC :
        if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_LOW)){
            result = ItemType.Type_LOW_Magica_Essence;
        }else if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_MID)){
            result = ItemType.Type_MID_Magica_Essence;
        }else if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_HIGH)){
            result = ItemType.Type_HIGH_Magica_Essence;
        }else{
            result = ItemType.Type_None;
        }
        break;
    case CharacterType.SPEED :
        if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_LOW)){
            result = ItemType.Type_LOW_Agility_Essence;
        }else if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_MID)){
            result = ItemType.Type_MID_Agility_Essence;
        }else if(materialType.Equals(SkillPowerUpTableManager.MaterialType.Type_HIGH)){
            result = ItemType.Type_HIGH_Agility_Essence;
        }else{
            result = ItemType.Type_None;
        }
        break;
    default :
        result = ItemType.Type_None;
        break;
    }
    
    return result;
}

/// <summary>
/// さわったアイコンの説明文を取得
/// </summary>
/// <param name="spriteName"></param>
/// <returns></returns>
public bool GetTooltipText( string spriteName, out string title, out string text)
{
    // Matches only the rune and essence names that GetSpriteName produces. The title ids equal
    // GetItemName's ids for the same type: for example, icon_rune_power_01 and Type_LOW_Power_Rune
    // both use 1003010.
    switch( spriteName )
    {
            case "icon_rune_power_01":
                title = MagiStringUtil.GetString(1003010);
                text = MagiStringUtil.GetString(1003028);
                return true;
            case "icon_rune_power_02":
                title = MagiStringUtil.GetString(1003031);
                text = MagiStringUtil.GetString(1003049);
                return true;
            case "icon_rune_power_03":
                title = MagiStringUtil.GetString(1003034);
                text = MagiStringUtil.GetString(1003052);
                return true;
            case "icon_rune_speed_01":
                title = MagiStringUtil.GetString(1003011);
                text = MagiStringUtil.GetString(1003029);
                return true;
            case "icon_rune_speed_02":
                title = MagiStringUtil.GetString(1003032);
                text = MagiStringUtil.GetString(1003050);
                return true;
            case "icon_rune_speed_03":
                title = MagiStringUtil.GetString(1003035);
                text = MagiStringUtil.GetString(1003053);
                return true;
            case "icon_rune_magic_01":
                title = MagiStringUtil.GetString(1003012);
                text = MagiStringUtil.GetString(1003030);
                return true;
            case "icon_rune_magic_02":
                title = MagiStringUtil.GetString(1003033);
                text = MagiStringUtil.GetString(1003051);
                return true;
            case "icon_rune_magic_03":
                title = MagiStringUtil.GetString(1003036);
                text = MagiStringUtil.GetString(1003054);
                return true;
            case "icon_power_essence_01":
                title = MagiStringUtil.GetString(1003022);
                text = MagiStringUtil.GetString(1003025);
                return true;
            case "icon_power_essence_02":
                title = MagiStringUtil.GetString(1003037);
                text = MagiStringUtil.GetString(1003043);
                return true;
            case "icon_power_essence_03":
                title = MagiStringUtil.GetString(1003040);
                text = MagiStringUtil.GetString(1003046);
                return true;
            case "icon_speed_essence_01":
                title = MagiStringUtil.GetString(1003023);
                text = MagiStringUtil.GetString(1003026);
                return true;
            case "icon_speed_essence_02":
                title = MagiStringUtil.GetString(1003038);
                text = MagiStringUtil.GetString(1003044);
                return true;
            case "icon_speed_essence_03":
                title = MagiStringUtil.GetString(1003041);
                text = MagiStringUtil.GetString(1003047);
                return true;
            case "icon_magic_essence_01":
                title = MagiStringUtil.GetString(1003024);
                text = MagiStringUtil.GetString(1003027);
                return true;
            case "icon_magic_essence_02":
                title = MagiStringUtil.GetString(1003039);
                text = MagiStringUtil.GetString(1003045);
                return true;
            case "icon_magic_essence_03":
                title = MagiStringUtil.GetString(1003042);
                text = MagiStringUtil.GetString(1003048);
                return true;
            // Currency and pack sprites land here. Both outputs are set to empty strings, as out
            // parameters require, and false tells the caller there is no tooltip.
            default:
                title = string.Empty;
                text = string.Empty;
                return false;
    }
}
/// <summary>
/// 指定したアイテム名を返す
/// </summary>
/// <param name="itemType"></param>
/// <returns></returns>
public string GetItemName(ItemType itemType){
    // Rune, essence, currency and pack names mostly reuse the title ids of
    // GetRewardGoodsValueText. Gold is named here with 1003003, while the reward text uses its own
    // template.
    switch( itemType )
    {
        case ItemType.Type_Friend_Point:
            return MagiStringUtil.GetString(1003004);
        case ItemType.Type_Expedition_Medal:
            return MagiStringUtil.GetString(1003014);
        case ItemType.Type_Gold:
            return MagiStringUtil.GetString(1003003);
        case ItemType.Type_Sword:
            return MagiStringUtil.GetString(1003001);
        case ItemType.Type_Jewel:
            return MagiStringUtil.GetString(1003002);

        //鉱石・秘石
        case ItemType.Type_LOW_Power_Rune:
            return MagiStringUtil.GetString(1003010);
        case ItemType.Type_MID_Power_Rune:
            return MagiStringUtil.GetString(1003031);
        case ItemType.Type_HIGH_Power_Rune:
            return MagiStringUtil.GetString(1003034);
        case ItemType.Type_LOW_Agility_Rune:
            return  MagiStringUtil.GetString(1003011);
        case ItemType.Type_MID_Agility_Rune:
            return  MagiStringUtil.GetString(1003032);
        case ItemType.Type_HIGH_Agility_Rune:
            return  MagiStringUtil.GetString(1003035);
        case ItemType.Type_LOW_Magica_Rune:
            return  MagiStringUtil.GetString(1003012);
        case ItemType.Type_MID_Magica_Rune:
            return  MagiStringUtil.GetString(1003033);
        case ItemType.Type_HIGH_Magica_Rune:
            return  MagiStringUtil.GetString(1003036);
        case ItemType.Type_LOW_Power_Essence:
            return  MagiStringUtil.GetString(1003022);
        case ItemType.Type_MID_Power_Essence:
            return  MagiStringUtil.GetString(1003037);
        case ItemType.Type_HIGH_Power_Essence:
            return  MagiStringUtil.GetString(1003040);
        case ItemType.Type_LOW_Agility_Essence:
            return  MagiStringUtil.GetString(1003023);
        case ItemType.Type_MID_Agility_Essence:
            return  MagiStringUtil.GetString(1003038);
        case ItemType.Type_HIGH_Agility_Essence:
            return  MagiStringUtil.GetString(1003041);
        case ItemType.Type_LOW_Magica_Essence:
            return  MagiStringUtil.GetString(1003024);
        case ItemType.Type_MID_Magica_Essence:
            return  MagiStringUtil.GetString(1003039);
        case ItemType.Type_HIGH_Magica_Essence:
            return  MagiStringUtil.GetString(1003042);
        // The two ungraded random types share one name and have no case in the sprite or
        // reward-text lookups.
        case ItemType.Type_Random_Character:
        case ItemType.Type_Random_Gear:
            return  MagiStringUtil.GetString(1110015);
        case ItemType.Type_Random_Character_Grade_3:
        case ItemType.Type_Random_Character_Grade_4:
        case ItemType.Type_Random_Character_Grade_5:
        case ItemType.Type_Random_Character_Grade_6:
            // Uses the same grade templates as the reward text, so a pack's name and reward line
            // read the same.
            return  MagiStringUtil.GetReplaceString(1003020,"#@Grade@#",this.GetRandomItemsGrade(itemType).ToString());
        case ItemType.Type_Random_Item_Grade_2:
        case ItemType.Type_Random_Item_Grade_3:
        case ItemType.Type_Random_Item_Grade_4:
        case ItemType.Type_Random_Item_Grade_5:
        case ItemType.Type_Random_Item_Grade_6:
            return  MagiStringUtil.GetReplaceString(1003021,"#@Grade@#",this.GetRandomItemsGrade(itemType).ToString());
        case ItemType.Type_Random_Special_Character_Grade_3:
        case ItemType.Type_Random_Special_Character_Grade_4:
        case ItemType.Type_Random_Special_Character_Grade_5:
        case ItemType.Type_Random_Special_Character_Grade_6:
            return  MagiStringUtil.GetReplaceString(1003055,"#@Grade@#",this.GetRandomItemsGrade(itemType).ToString());
        // Types with no case, such as Type_None, get an empty name.
        default:
            return string.Empty;
    }
}
}
