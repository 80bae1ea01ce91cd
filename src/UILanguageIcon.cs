/*
 * One entry in the language picker. Init shows the icon and name for a language and whether it is
 * selected, and a click on an unselected entry is passed to the owning UILanguageSelect.
 */
using UnityEngine;
using Magi;

public class UILanguageIcon : MonoBehaviour
{
    public UISprite iconSp;
    public UILabel titleLb;
    public GameObject selectObj;

    UILanguageSelect parentFrame;
    bool isBtnSelect;
    [HideInInspector]
    public SystemLanguage currentLanguage = SystemLanguage.Unknown;

    //===================================================================================
    public void Init(UILanguageSelect parent, SystemLanguage language, bool isSelect)
    {
        parentFrame = parent;
        currentLanguage = language;

        int id = 0;
        string icon = string.Empty;

        // Both the name string id and the icon sprite name come from OptionManager for the given
        // language.
        OptionManager.Instance.GetCountryIcon(language, out id, out icon);

        titleLb.text = MagiStringUtil.GetString(id);
        iconSp.spriteName = icon;

        isBtnSelect = isSelect;
        selectObj.SetActive(isSelect);
    }

    public void SetSelect(bool isSelect)
    {
        isBtnSelect = isSelect;
        selectObj.SetActive(isSelect);
    }

    //===================================================================================
    public void OnClick()
    {
        // Clicks on the selected entry are ignored, so the parent is told only about an actual
        // change.
        if (isBtnSelect)
        {
            return;
        }

        parentFrame.OnSelectIcon(this);
    }

    void OnDestroy()
    {
        iconSp = null;
        titleLb = null;
        selectObj = null;
        
        parentFrame = null;
    }
}
