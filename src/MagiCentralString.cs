/// <summary>
/// String table ids of shared gear texts, cast to int for MagiStringUtil.
/// </summary>
public enum MagiCentralString
{
	Battle_Power_Title				= 1160001,
	Msg_CloseButton					= 1160002,

	SetEffect_Title_Desc			= 1160101,
	SetEffect_Disable_Desc_1		= 1160102,

	Gear_Equip_Limit				= 1160201,
	Gear_Limit_Title				= 1160202,
	Gear_Limit_Desc					= 1160203,
	Gear_Limit_Desc_Type_02			= 1160204,
	Gear_Limit_Desc_Type_03			= 1160205,
	Gear_Limit_Desc_Type_04			= 1160206,

	Gear_Option_Change_Title		= 1160301,
	Gear_Option_Change_Desc_01		= 1160302,
	Gear_Option_Change_Desc_02		= 1160303,
	Gear_Option_Change_Desc_03		= 1160304,
	Gear_Option_Change_Desc_04		= 1160305,
	Gear_Option_Change_Desc_05		= 1160306,
	Gear_Option_Change_Desc_06		= 1160307,
}
