/*
 * Fills one chat message line, centering connect, channel change, none and error messages and
 * left-aligning all others.
 */
using UnityEngine;

public class UITextItem : MonoBehaviour
{

	public UILabel textLb;
	public UISprite backgroundSp;
	
	public void Init(UIMessage uiMessage)
	{
		switch (uiMessage.type)
		{
			case SendMessageType.Type_UserConnect:
			case SendMessageType.Type_ChangeChannel:
			case SendMessageType.Type_None:
			case SendMessageType.Type_ErrorMessage:
				textLb.pivot = UIWidget.Pivot.Center;
				// The background sprite is hidden in both branches; only the pivot differs.
				backgroundSp.gameObject.SetActive(false);
				break;
			default:
				textLb.pivot = UIWidget.Pivot.Left;
				backgroundSp.gameObject.SetActive(false);
				break;
		}

		textLb.text = uiMessage.message;
	}

	private void OnDestroy()
	{
		textLb = null;
		backgroundSp = null;
	}
}
