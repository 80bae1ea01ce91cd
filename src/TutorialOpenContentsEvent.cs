/*
 * Shows a popup that lists newly unlocked contents, one localized name per line, and opens it with
 * a scale tween. CloseFrame rewinds the tween and hides the popup.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class TutorialOpenContentsEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public GameObject twinGroup;
    private TweenScale tweenScale;

    public UILabel titleLb;
    public UILabel openTextLb;
    public UILabel openContentLb;
    public UILabel okBtnLb;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        tweenScale = twinGroup.GetComponent<TweenScale>();

        titleLb.text = MagiStringUtil.GetString(10003005);  // 해금
        openTextLb.text = MagiStringUtil.GetString(10003012);   // Contents OPEN !!!
        okBtnLb.text = MagiStringUtil.GetString(1000128);   // 확인
    }

    public void OpenFrame(List<int> unlockContents)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < unlockContents.Count; ++i)
        {
            // Each content id is mapped to a string id through the content table, and that id is
            // then localized.
            builder.Append(MagiStringUtil.GetString(ContentActiveTableManager.Instance.GetContentsInfo(unlockContents[i])));
            // A newline goes between entries but not after the last. For two ids the text is the
            // first name, a newline, then the second name. An empty list gives an empty label.
            if (i < unlockContents.Count - 1)
            {
                builder.Append("\n");
            }
        }

        openContentLb.text = builder.ToString();

        tweenScale.gameObject.SetActive(true);
        // Play(true) runs the scale tween forward.
        tweenScale.Play(true);
    }

    public void CloseFrame()
    {
        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        twinGroup = null;
        tweenScale = null;

        titleLb = null;
        openTextLb = null;
        openContentLb = null;
        okBtnLb = null;
    }
}
