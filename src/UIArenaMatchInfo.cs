/*
 * Holds the inspector-assigned widgets of one arena match entry: group, level, name, point labels
 * and rank sprite.
 */
using UnityEngine;
using Magi;
using Kakera;

[System.Serializable]
public class UIArenaMatchInfo {
	public GameObject infoGroup = null;
	
	public UILabel levelLb = null;
	public UILabel nameLb = null;
	public UILabel pointLb = null;
	public UISprite rankSp = null;
	
	~UIArenaMatchInfo(  ) {
		infoGroup = null;
		levelLb = null;
		nameLb = null;
		pointLb = null;
		rankSp = null;
	}
}
