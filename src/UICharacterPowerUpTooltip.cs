/*
 * Shows and hides a tooltip panel that scales in. Init must run first: it caches obj's TweenScale,
 * which Open and Close both use, sets the label text and hides the panel. Close rewinds the tween
 * so the next Open plays it again.
 */
using System;
using UnityEngine;

[Serializable]
public class UICharacterPowerUpTooltip
{
    public GameObject obj;
    private TweenScale tweenScale;

    public UILabel textLb;

    public void Init()
    {
        tweenScale = obj.GetComponent<TweenScale>();

        textLb.text = MagiStringUtil.GetString(1000125);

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

    ~UICharacterPowerUpTooltip()
    {
        obj = null;
        tweenScale = null;
        textLb = null;
    }
}
