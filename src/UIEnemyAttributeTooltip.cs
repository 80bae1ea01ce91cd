/*
 * Shows and hides a small help tooltip with a scale tween. Init caches the tween and must run
 * before Open or Close, and Close rewinds the tween so the next Open plays from the start.
 */
using UnityEngine;
using System;

[Serializable]
public class UIEnemyAttributeTooltip
{
    public GameObject obj;
    private TweenScale tweenScale;
    public UILabel textLb;

    public void Init()
    {
        tweenScale = obj.GetComponent<TweenScale>();
        textLb.text = MagiStringUtil.GetString(1103123);
        obj.SetActive(false);
    }

    public void Open()
    {
        obj.SetActive(true);
        tweenScale.PlayForward();
    }

    public void Close()
    {
        tweenScale.ResetToBeginning();
        obj.SetActive(false);
    }

    ~UIEnemyAttributeTooltip()
    {
        obj = null;
        tweenScale = null;
        textLb = null;
    }
}
