/*
 * Plays a reward-box opening before the reward list appears. OpenFrame picks a background for the
 * game mode, copies the rewards and slides the closed box in. TweenComplete then starts
 * StartEvent, which opens the box with a glow and, after effectTime seconds, passes the rewards to
 * the reward token frame of the current scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRewardBoxEffect : MonoBehaviour 
{
    public UISprite bgSp;

    public GameObject closeIconSp;

    private TweenPosition tweenPos;

    public GameObject openGroup;

    public GameObject glowEffect;

    public float effectTime;

    private List<RewardKeyPair> rewardList = new List<RewardKeyPair>();

    private bool isOnMail = false;

	void Awake()
	{
        tweenPos = closeIconSp.GetComponent<TweenPosition>();

        closeIconSp.SetActive(true);
        openGroup.SetActive(false);

        // The object hides itself on wake and only appears through OpenFrame.
        gameObject.SetActive(false);
	}

    public void OpenFrame(List<RewardKeyPair> list, bool isSwitch = false)
    {
        gameObject.SetActive(true);

        // Modes other than normal and expedition keep the previous background, and so does a stage
        // that cannot be found.
        switch (ClientDataManager.Instance.SelectGameMode)
        {
            case ClientDataManager.GameMode.NormalMode:
                StageTableManager.CTable stageTable;
                if (StageTableManager.Instance.FindStageIDTable(ClientDataManager.Instance.SelectedStage, out stageTable))
                {
                    bgSp.spriteName = stageTable.backgroundImg;
                }

                break;
            case ClientDataManager.GameMode.ExpeditionMode:
                bgSp.spriteName = "bg_expedition";

                break;
        }

        rewardList.Clear();
        // Copied so that later changes to the caller's list do not reach the shown rewards.
        rewardList.AddRange(list);

        // Forwarded unchanged to the reward token frame.
        isOnMail = isSwitch;

        closeIconSp.SetActive(true);
        openGroup.SetActive(false);

        tweenPos.PlayForward();
    }

    public void CloseFrame()
    {
        gameObject.SetActive(false);
    }

    public void TweenComplete()
    {
        StartCoroutine("StartEvent");
    }

    IEnumerator StartEvent()
    {
        tweenPos.PlayReverse();
        closeIconSp.SetActive(false);
        
        Instantiate(glowEffect);

        openGroup.SetActive(true);

        yield return new WaitForSeconds(effectTime);

        // Scene modes other than lobby and dungeon open nothing.
        switch (ClientDataManager.Instance.SelectSceneMode)
        {
            case ClientDataManager.SceneMode.Lobby:
                LobbySceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(rewardList, isOnMail);
                break;

            case ClientDataManager.SceneMode.Dungeon:
                DungeonSceneScriptManager.Instance.m_RewardTokenInfo.OpenFrame(rewardList, isOnMail);
                break;       
        }
    }



    void OnDestroy()
    {
        closeIconSp = null;
        tweenPos = null;
        openGroup = null;
        glowEffect = null;

        rewardList = null;
    }
}
