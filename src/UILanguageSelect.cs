/*
 * Builds a language picker. On wake it fills the labels from the string table and, when the saved
 * options can be read, spawns one icon per offered language, marking the icon that matches the
 * saved language. OpenPanel shows the panel and plays the scale tween once loading has finished.
 * Icons report clicks back through OnSelectIcon, which moves the single selection. OK stores a
 * changed language and reloads the start scene, while Cancel restores the selection to the game's
 * current language and hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILanguageSelect : MonoBehaviour
{
    public GameObject tweenGroup;
    private TweenScale tweenScale;
    
    public UILabel titleLb;
    public UILabel textLb;
    public UILabel okBtnLb;
    public UILabel cancelBtnLb;
    
    public GameObject countryIcon;
    public Vector3[] iconPos;
    
    PatchManager.OptionInfo optionInfo;
    
    private UILanguageIcon currentSelectLanguageIcon;
    private List<UILanguageIcon> languageIconList = new List<UILanguageIcon>();
    
    private bool isLoadComplete;
    
    /// <summary>
    /// Vertical offset for each row of icons. Rows start again at the first position once every
    /// entry of iconPos has been used.
    /// </summary>
    private float iconHeightFactor = -100.0f;
	/// <summary>
	/// Languages offered, stored as SystemLanguage integer values. The icon list is built in this
	/// order, so icon i matches entry i.
	/// </summary>
	private int[] initSystemLanguage = new int[] {
		(int)SystemLanguage.Korean,
		(int)SystemLanguage.English
	};
    
    private void Awake()
    {
        tweenScale = tweenGroup.GetComponent<TweenScale>();
        
        titleLb.text = MagiStringUtil.GetString(1009126);
        textLb.text = MagiStringUtil.GetString(1009123);
        okBtnLb.text = MagiStringUtil.GetString(1009124);
        cancelBtnLb.text = MagiStringUtil.GetString(1009125);
        
        // When the options cannot be read no icons are made, but loading is still marked complete
        // below.
        if(PatchManager.Instance.GetOption(out optionInfo))
        {
			int posIndex = 0;
	        
			bool isChecked = false;
			for(int i = 0; i < initSystemLanguage.Length; i++)
			{
				if(posIndex >= iconPos.Length)
				{
					posIndex = 0;
				}
				GameObject go = NGUITools.AddChild(tweenGroup, countryIcon);
				// The row is i divided by the position count. With two positions, i = 2 reuses
				// iconPos[0] shifted by (0, -100, 0).
				go.transform.localPosition = iconPos[posIndex] + (Vector3.up * iconHeightFactor * (int)(i / iconPos.Length));
				posIndex++;
				
				UILanguageIcon languageIcon = go.GetComponent<UILanguageIcon>();
	        
				isChecked = optionInfo.systemLanguage.Equals((SystemLanguage)initSystemLanguage[i]);
				if(isChecked){
	                currentSelectLanguageIcon = languageIcon;
				}
				languageIcon.Init(this, (SystemLanguage)initSystemLanguage[i], isChecked);
	            languageIconList.Add(languageIcon);
			}
        }
        
        isLoadComplete = true;
    }
    
    public void OpenPanel()
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // Started by name; Init waits for Awake to finish before playing the tween.
        StartCoroutine("Init");
    }
    
    private System.Collections.IEnumerator Init()
    {
        while(!isLoadComplete)
        {
            yield return null;
        }
        tweenScale.PlayForward();
    }
    
    public void OnSelectIcon(UILanguageIcon languageIcon)
    {
        // Expects a current icon from Awake, which is set only when the saved language is one of
        // those offered.
        currentSelectLanguageIcon.SetSelect(false);
        currentSelectLanguageIcon = languageIcon;
        currentSelectLanguageIcon.SetSelect(true);
    }
    
    public void OnOk()
    {
        if(!isLoadComplete)
        {
            return;
        }
        
        // Nothing happens when the chosen language is already saved. Otherwise the option is
        // stored in both managers before the string table is reset and the start scene reloads.
        if(!optionInfo.systemLanguage.Equals(currentSelectLanguageIcon.currentLanguage))
        {
            optionInfo.systemLanguage = currentSelectLanguageIcon.currentLanguage;
            PatchManager.Instance.UpdateOption(optionInfo);
            OptionManager.Instance.UpdateGameOption(optionInfo);
            
            FenvirioSDKManager.Instance.SetLanguage();
            
            StringTableManager.Instance.Reset();
            
            StartCoroutine(ClientManager.Instance.LoadStartScene());
        }
    }
    
    public void OnCancel()
    {
        if(!isLoadComplete)
        {
            return;
        }
        
        bool isChecked = false;
        for(int i = 0; i < languageIconList.Count; i++)
        {
			// Restores from the game's current language, not from the options read in Awake. Index
			// i matches because Awake added one icon per language, in order.
			isChecked = OptionManager.Instance.CurrentSystemLanguage.Equals((SystemLanguage)initSystemLanguage[i]);
            languageIconList[i].SetSelect(isChecked);
            if(isChecked)
            {
                currentSelectLanguageIcon = languageIconList[i];
            }
        }
        
        // Resetting the tween lets the next OpenPanel play it from the start.
        tweenScale.ResetToBeginning();
        gameObject.SetActive(false);
    }
    
    
    void OnDestroy()
    {
        tweenGroup = null;
        tweenScale = null;
        titleLb = null;
        textLb = null;
        okBtnLb = null;
        cancelBtnLb = null;
        countryIcon = null;
        iconPos = null;
        optionInfo = null;
        currentSelectLanguageIcon = null;
        languageIconList = null;
		initSystemLanguage = null;
    }
}
