/*
 * Shows a batch of results as cards that the player reveals one by one. OpenFrame builds a hidden
 * character or item card for each code, raises the effect camera and plays the frame tween.
 * TweenComplete then reveals the cards in turn and afterwards shows the help text and open button.
 * Clicking a card, or calling OnAllOpen, flips it with an alpha tween and a burst effect, and once
 * every card is flipped the result buttons are shown. CloseFrame destroys the cards and restores
 * the camera depth.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UIResultBundleFrame : MonoBehaviour
{
    public GameObject tweenGroup;
    private TweenScale tweenScale;
    public Vector3[] cardPositionGroup;
    public UILabel helpTextLb;

    public GameObject openBtn;
    public UILabel openBtnLb;

    public GameObject characterToken;
    public GameObject itemToken;

    public GameObject cardEffect;

    /// <summary>
    /// Effect camera depths: raised to 3 while the frame is open and set back to 1 on close.
    /// </summary>
    private int lobbyCameraOriginalDepth = 1, lobbyCameraUpperDepth = 3;

    /// <summary>
    /// Cards made by the last OpenFrame. Their order sets both the reveal order and the draw depth.
    /// </summary>
    private List<GameObject> tokenList = new List<GameObject>();

	private void Awake()
	{
		tweenScale = tweenGroup.GetComponent<TweenScale>();

        helpTextLb.text = MagiStringUtil.GetString(1118048);
        openBtnLb.text = MagiStringUtil.GetString(1118049);
	}

    public void OpenFrame(List<int> codeList)
    {
        GameObject token = null;
        // Only the list is cleared here; cards from an earlier opening are destroyed by
        // CloseFrame.
        tokenList.Clear();

        for (int i = 0; i < codeList.Count; ++i)
        {
            CharacterTableManager.CTable characterTable;
            ItemTableManager.STable itemTable;

            // The character table is checked first. A code found in neither table gets no card,
            // but its slot index is still used up.
            if (CharacterTableManager.Instance.FindTable(codeList[i], out characterTable))
            {
                token = NGUITools.AddChild(gameObject, characterToken);
                // The index is clamped, so codes beyond the last slot stack on it: with three
                // slots, card 5 uses slot 2.
                token.transform.localPosition = cardPositionGroup[Mathf.Clamp(i, 0, cardPositionGroup.Length - 1)];

                UICharacterIcon characterIcon = token.GetComponent<UICharacterIcon>();
                characterIcon.SetItem(characterTable, 1);
                characterIcon.SetSelectGroup(true);

                // A listener is added only when the prefab has none; a prefab with its own
                // listener is not hooked to OnIconClick.
                if (token.GetComponent<UIEventListener>() == null)
                {
                    UIEventListener listener = token.AddComponent<UIEventListener>();
                    listener.onClick += this.OnIconClick;
                }

                // Cards stay hidden until ActiveTokenGroup shows them.
                token.SetActive(false);
                tokenList.Add(token);
            }
            else if (ItemTableManager.Instance.FindTable(codeList[i], out itemTable))
            {
                token = NGUITools.AddChild(gameObject, itemToken);
                token.transform.localPosition = cardPositionGroup[Mathf.Clamp(i, 0, cardPositionGroup.Length - 1)];

                UIGearIcon gearIcon = token.GetComponent<UIGearIcon>();
                gearIcon.SetItem(itemTable);
                gearIcon.selectedCheck.SetActive(true);

                if (token.GetComponent<UIEventListener>() == null)
                {
                    UIEventListener listener = token.AddComponent<UIEventListener>();
                    listener.onClick += this.OnIconClick;
                }

                token.SetActive(false);
                tokenList.Add(token);
            }
        }

        LobbySceneScriptManager.Instance.m_Effect_Camera.depth = lobbyCameraUpperDepth;

        // The help text and open button stay hidden until every card has appeared.
        helpTextLb.gameObject.SetActive(false);
        openBtn.SetActive(false);

        gameObject.SetActive(true);

        tweenScale.PlayForward();
    }

    public void TweenComplete()
    {
        StartCoroutine("ActiveTokenGroup");
    }

    IEnumerator ActiveTokenGroup()
    {
        for(int i = 0; i < tokenList.Count; ++i)
        {
            TweenScale tweenScale = tokenList[i].GetComponent<TweenScale>();
            UIPanel panel = tokenList[i].GetComponent<UIPanel>();

            // Raising the depth by the index draws later cards above earlier ones.
            panel.depth += i;

            tokenList[i].SetActive(true);

            tweenScale.PlayForward();

            // Waiting for each card's tween makes the cards appear in turn: three cards with 0.2 s
            // tweens take about 0.6 s before the button shows.
            yield return new WaitForSeconds(tweenScale.duration);
        }

        helpTextLb.gameObject.SetActive(true);
        openBtn.SetActive(true);
    }

    public void CloseFrame()
    {
        for (int i = 0; i < tokenList.Count; ++i)
        {
            if (tokenList[i] != null)
            {
                Destroy(tokenList[i]);
            }
        }

        // Puts the effect camera back to its normal depth.
        LobbySceneScriptManager.Instance.m_Effect_Camera.depth = lobbyCameraOriginalDepth;

        tweenScale.ResetToBeginning();

        gameObject.SetActive(false);
    }

    public void OnAllOpen()
    {
        for (int i = 0; i < tokenList.Count; i++)
        {
            if (tokenList[i] != null)
            {
                // The card type is told by whether the object name contains Character or Gear;
                // other names are skipped.
                if (tokenList[i].name.Contains("Character"))
                {
                    UICharacterIcon info = tokenList[i].GetComponent<UICharacterIcon>();

                    // CheckLoadComplete marks a card as already revealed, so it is never flipped
                    // or given an effect twice.
                    if (!info.CheckLoadComplete)
                    {
                        TweenAlpha tweenAlpha = info.selectGroup.GetComponent<TweenAlpha>();

                        tweenAlpha.PlayForward();

                        SetCardEffect(tokenList[i]);

                        info.CheckLoadComplete = true;
                    }
                }
                else if (tokenList[i].name.Contains("Gear"))
                {
                    UIGearIcon info = tokenList[i].GetComponent<UIGearIcon>();

                    if (!info.CheckLoadComplete)
                    {
                        TweenAlpha tweenAlpha = info.selectedCheck.GetComponent<TweenAlpha>();

                        tweenAlpha.PlayForward();

                        SetCardEffect(tokenList[i]);

                        info.CheckLoadComplete = true;
                    }
                }
            }
        }

        helpTextLb.gameObject.SetActive(false);
        openBtn.SetActive(false);

        LobbySceneScriptManager.Instance.m_ResultEvent.SetButtonGroup(true);
    }

    /// <summary>
    /// Returns true while any card is still unrevealed; an empty list gives false.
    /// </summary>
    private bool CheckActive()
    {
        for (int i = 0; i < tokenList.Count; i++)
        {
            if (tokenList[i] != null)
            {
                if (tokenList[i].name.Contains("Character"))
                {
                    UICharacterIcon info = tokenList[i].GetComponent<UICharacterIcon>();

                    if (!info.CheckLoadComplete)
                    {
                        return true;
                    }
                }
                else if (tokenList[i].name.Contains("Gear"))
                {
                    UIGearIcon info = tokenList[i].GetComponent<UIGearIcon>();

                    if (!info.CheckLoadComplete)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private void OnIconClick(GameObject obj)
    {
        if (obj.name.Contains("Character"))
        {
            UICharacterIcon info = obj.GetComponent<UICharacterIcon>();

            if (!info.CheckLoadComplete)
            {
                TweenAlpha tweenAlpha = info.selectGroup.GetComponent<TweenAlpha>();

                tweenAlpha.PlayForward();

                SetCardEffect(obj);

                info.CheckLoadComplete = true;
            }
        }
        else if (obj.name.Contains("Gear"))
        {
            UIGearIcon info = obj.GetComponent<UIGearIcon>();

            if (!info.CheckLoadComplete)
            {
                TweenAlpha tweenAlpha = info.selectedCheck.GetComponent<TweenAlpha>();

                tweenAlpha.PlayForward();

                SetCardEffect(obj);

                info.CheckLoadComplete = true;
            }
        }

        // After each click, revealing the last unrevealed card ends the reveal stage the same way
        // OnAllOpen does.
        if (!CheckActive())
        {
            helpTextLb.gameObject.SetActive(false);
            openBtn.SetActive(false);

            LobbySceneScriptManager.Instance.m_ResultEvent.SetButtonGroup(true);
        }
    }

    /// <summary>
    /// Spawns one burst effect under the scene root at the card's local position. It does nothing
    /// when there is no effect prefab.
    /// </summary>
    private void SetCardEffect(GameObject obj)
    {
        if (cardEffect == null) return;

        GameObject effect = Instantiate(cardEffect) as GameObject;
        // Setting the parent this way keeps the world scale, so the local scale is copied back
        // from the prefab below.
        effect.transform.parent = LobbySceneScriptManager.Instance.m_Root.transform;
        effect.transform.localPosition = obj.transform.localPosition;
        effect.transform.localScale = cardEffect.transform.localScale;
    }



	void OnDestroy()
	{
        tweenGroup = null;
        tweenScale = null;
        cardPositionGroup = null;
        helpTextLb = null;

        openBtn = null;
        openBtnLb = null;

        characterToken = null;
        itemToken = null;

        cardEffect = null;

        tokenList = null;

	}

}
