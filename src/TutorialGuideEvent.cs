/*
 * Shows a guide panel whose labels are localized from matching string ids. A click on its close
 * listener hides the panel and advances the tutorial event sequence.
 */
using UnityEngine;

public class TutorialGuideEvent : MonoBehaviour
{
    // ======================================= Inspector Value ======================================= 

    public UILabel[] labelGroup;
    public int[] labelTextGroup;
    public UIEventListener closePanel;

    // =================================== Unity 메세지 =================================== 

    void Awake()
    {
        // The same handler is removed again in OnDestroy.
        closePanel.onClick += new UIEventListener.VoidDelegate(OnClosePanel);
    }

    public void OpenGuide()
    {
        // labelTextGroup is read at the same index, so it needs at least as many entries as
        // labelGroup.
        for (int i = 0; i < labelGroup.Length; ++i)
        {
            labelGroup[i].text = MagiStringUtil.GetString(labelTextGroup[i]);
        }
    }

    private void OnClosePanel(GameObject obj)
    {
        // The panel is hidden, and in the dungeon time and input are restored, before the sequence
        // is cleared.
        ClosePanel();
        TutorialManager.Instance.ClearEventSequence();
    }

    private void ClosePanel()
    {
        if (ClientDataManager.Instance.SelectSceneMode.Equals(ClientDataManager.SceneMode.Dungeon))
        {
            // 시간 정지 푼다.
            Time.timeScale = 1.0f;
            // 터치 온 한다.
            GameManager.Instance.GamePause = false;
        }

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        closePanel.onClick -= new UIEventListener.VoidDelegate(OnClosePanel);

        labelGroup = null;
        labelTextGroup = null;
        closePanel = null;
    }
}
