using UnityEngine;

public enum PointShopType{
	/// <summary>
	/// The -1 start makes Type_Goods 0 and Type_End the count, 3.
	/// </summary>
	Type_None = -1,
	
	Type_Goods,				//재료상점
	Type_Character,			//캐릭터상점
	Type_Gear,				//장비상점
	
	Type_End,
}
