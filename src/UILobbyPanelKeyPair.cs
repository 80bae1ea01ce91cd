using UnityEngine;

/// <summary>
/// One inspector row of LobbySceneScriptManager.panelKeyPairArray: the prefab path of a lobby
/// panel, and whether Start preloads it.
/// </summary>
[System.Serializable]
public class UILobbyPanelKeyPair
{
	public ClientDataManager.Panel_Type type;
	public string path;
	public bool isCreate;
}
