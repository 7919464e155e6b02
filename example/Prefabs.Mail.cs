// The mail detail popup prefab (ScriptPopupMail instantiates it under itself).
using UnityEngine;
using static B;

/// <summary>
/// Builds the mail detail popup on the B.Popup layout, links four labels into the script's fields,
/// and binds receive, delete and close buttons to its methods.
/// </summary>
public static class MailPrefabs
{
	public static GameObject Detail()
	{
		var root = Popup<ScriptPopupMailDetail>("PopupMailDetail", out var s, out _);
		s.m_label_title = Label(root, "Label_title");
		s.m_label_sender = Label(root, "Label_sender");
		s.m_label_text = Label(root, "Label_text");
		s.m_label_attach = Label(root, "Label_attach");
		Btn(root, "BtnReceive", s, "Click_Receive");
		Btn(root, "BtnDelete", s, "Click_Delete");
		Btn(root, "BtnClose", s, "Close");
		return root;
	}
}
