/*
 * Shows one tutorial dialogue line with an NPC, a background, and next and skip buttons.
 * OpenDialogue sets the text and swaps the NPC only when the sequence names a different prefab
 * path, then fades the group in. GroupTweenComplete reveals the text and the next button, and
 * unlocks the buttons. NPC objects are kept through TutorialManager: a registered one is reused,
 * otherwise its prefab is loaded and the callback registers it and turns it on after it reports
 * loaded. Next clears the current event sequence, and skip asks TutorialManager to skip.
 */
using UnityEngine;
using System.Collections;

public class TutorialDialogueEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public GameObject dialogueGroup;
    private TweenAlpha dialogueTweenAlpha;
    public UILabel textLb;
    public UISprite bgSp;
    public GameObject nextBtn;
    public UILabel nextBtnLb;
    public GameObject skipBtn;
    public UILabel skipBtnLb;

    // ======================================= 내부 변수 ======================================= 

    public bool CheckLoadComplete
    {
        get
        {
            // Set at the end of Awake, so callers can wait until the labels and the tween are set
            // up.
            return isLoadComplete;
        }
    }

    /// <summary>
    /// Holds the path of the NPC in use. It starts empty, so the first OpenDialogue with a
    /// non-empty path finds or loads an NPC.
    /// </summary>
    private string npcPathName = string.Empty;
    private TweenSprite npcSprite;

    /// <summary>
    /// Set by GroupTweenComplete. Until then, button presses and ClosePanel return early.
    /// </summary>
    private bool isTweenComplete;
    private bool isLoadComplete;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        // SetActive 초기화
        dialogueGroup.SetActive(false);
        textLb.gameObject.SetActive(false);
        nextBtnLb.text = MagiStringUtil.GetString(6000004);
        nextBtn.SetActive(false);

        dialogueTweenAlpha = dialogueGroup.GetComponent<TweenAlpha>();

        if (skipBtnLb != null)
        {
            skipBtnLb.text = MagiStringUtil.GetString(6000003); // 스킵
        }

        isLoadComplete = true;
    }

    public void OpenDialogue(EventSequenceTableManager.EventSequence currentEventSequence)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        textLb.text = MagiStringUtil.GetString(currentEventSequence.stringID);

        // A changed path hides the previous NPC first. The same path only replays the current
        // NPC's tween.
        if (!npcPathName.Equals(currentEventSequence.prefabPath))
        {
            if (npcSprite != null)
            {
                npcSprite.TweenOff();
            }

            npcPathName = currentEventSequence.prefabPath;

            // 일단 만들어진 npc 검색
            if (TutorialManager.Instance.FindNpcObject(npcPathName, out npcSprite))
            {
                npcSprite.TweenOn();
            }
            else
            {
                // 데이터가 변경되었다면 Prefab을 새로 로드한다.
                Magi.LoadAssetbundle.LoadPrefabComplateCB action = LoadNpcFrameComplateCB;

                // 캐릭터의 멤버별 튜토리얼 애니메이션을 번경하기 위함 : action인자 추가
                PrefabManager.Instance.LoadPrefab(string.Empty, npcPathName.ToLower(), System.Guid.Empty, action, new object[] { npcPathName });
            }
        }
        else
        {
            if (npcSprite != null)
            {
                npcSprite.TweenOn();
            }
        }

        // The skip button shows only when TutorialManager reports that a skip is available.
        skipBtn.SetActive(TutorialManager.Instance.CheckSkipExist());

        // An empty background name falls back to the black_alpha_bg sprite.
        bgSp.spriteName = currentEventSequence.bgSpriteName.Equals(string.Empty) ? "black_alpha_bg" : currentEventSequence.bgSpriteName;


        dialogueTweenAlpha.gameObject.SetActive(true);
        dialogueTweenAlpha.PlayForward();
    }

    public void GroupTweenComplete()
    {
        isTweenComplete = true;

        textLb.gameObject.SetActive(true);
        nextBtn.SetActive(true);
    }

    /// <summary>
    /// 버튼 이벤트 : 튜터리얼 다이얼로그 넘기기 버튼. 다이얼로그 종류별로 다르게 적용
    /// </summary>
    public void OnTutorialNextBtn()
    {
        if (!isTweenComplete)
        {
            return;
        }

        TutorialManager.Instance.ClearEventSequence();
    }

    /// <summary>
    /// 패널을 닫고 이벤트를 종료한다.
    /// </summary>
    private void ClosePanel()
    {
        // Closing is ignored until the fade-in tween has completed.
        if (!isTweenComplete)
        {
            return;
        }

        dialogueGroup.SetActive(false);
        textLb.gameObject.SetActive(false);
        nextBtn.SetActive(false);

        dialogueTweenAlpha.ResetToBeginning();

        if (npcSprite != null)
        {
            npcSprite.TweenOff();
        }

        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
        {
            // 시간 정지 푼다.
            Time.timeScale = 1.0f;
            // 터치 온 한다.
            GameManager.Instance.GamePause = false;
        }

        gameObject.SetActive(false);
    }

    private void LoadNpcFrameComplateCB(string tableName, GameObject go, System.Guid uid, string name, params object[] param)
    {
        GameObject npcObject = NGUITools.AddChild(gameObject, go, true, true);
        npcSprite = npcObject.GetComponent<TweenSprite>();
        // Registering lets later dialogues with the same path find this NPC instead of loading the
        // prefab again.
        TutorialManager.Instance.AddNpcObject(param[0].ToString(), npcSprite);

        StartCoroutine("WaitTween");
    }

    private IEnumerator WaitTween()
    {
        // Waits for the NPC's own load flag before playing its tween.
        while (!npcSprite.CheckLoadComplete)
        {
            yield return null;
        }

        npcSprite.TweenOn();
    }

    /// <summary>
    /// 튜터리얼 스킵 버튼 이벤트 함수
    /// </summary>
    public void OnSkip()
    {
        if (!isTweenComplete)
        {
            return;
        }

        TutorialManager.Instance.SkipEventSequence();
    }

    void OnDestroy()
    {
        // The manager's NPC group is reset only when a manager instance exists.
        if (TutorialManager.Instance != null)
        {
            TutorialManager.Instance.ResetNpcGroup();
        }

        dialogueGroup = null;
        dialogueTweenAlpha = null;
        textLb = null;
        nextBtn = null;
        nextBtnLb = null;
        bgSp = null;
        skipBtn = null;
        skipBtnLb = null;
        npcSprite = null;
    }
}
