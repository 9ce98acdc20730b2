/*
 * Builds one button for each QuickChat.QuickChatInfo entry under the scene object named options.
 * Each button is named by its key, labelled with its value and wired to HandleBtnClick, which
 * sends that text as a chat message and destroys the chat UI.
 */
#pragma warning disable 649 // Assigned through the editor.
using UnityEngine;

public class QuickChatController : MonoBehaviour
{
	public UIWidget chatUI;
	public GameObject btn;
	/// <summary>
	/// Y position of the next button: it starts at 91 and drops 37 per button, giving 91, 54, 17
	/// and so on.
	/// </summary>
	private float yPos = 91f;

	/// <summary>
	/// Grows this object's collider by 70 in height once per button, so three entries add 210.
	/// </summary>
	private void ResizeCollider()
	{
		Vector3 size = gameObject.GetComponent<BoxCollider>().size;
		size.y = size.y + 70;
		gameObject.GetComponent<BoxCollider>().size = size;
	}

	void Start()
	{
		foreach (var cpair in QuickChat.QuickChatInfo)
		{
			GameObject sc = GameObject.Find("options");
			GameObject temp = NGUITools.AddChild(sc, btn);
			temp.transform.localPosition = new Vector3(0, yPos);
			yPos -= 37;
			temp.name = cpair.Key.ToString();
			temp.gameObject.GetComponentInChildren<UILabel>().text = cpair.Value;
			UIEventListener.Get(temp.gameObject).onClick += HandleBtnClick;
			ResizeCollider();
		}
	}

	void HandleBtnClick(GameObject go)
	{
		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
			"chat", "predefined", go.gameObject.GetComponentInChildren<UILabel>().text);

		// Unity's SendMessage calls OnChatMessage with the label text on the game object's
		// components.
		GameManager.Instance.GetGame().SendMessage("OnChatMessage", go.gameObject.GetComponentInChildren<UILabel>().text);
		GameManager.Instance.GetGame().mainMenu.GetComponent<UIPanel>().alpha = 1.0f;
		Destroy(chatUI.gameObject);
	}
}
