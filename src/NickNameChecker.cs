/*
 * 닉네임 금지어 검사. 금지어는 Resources/Table/badname.txt (한 줄에 하나).
 */
using System;
using UnityEngine;

public static class NickNameChecker
{
	private static string[] s_words;

	// 금지어가 들어 있으면(대소문자, 빈칸 무시) true
	public static bool badNameCheck(string _name)
	{
		if (s_words == null)
		{
			TextAsset _asset = Resources.Load<TextAsset>("Table/badname");
			s_words = _asset == null ? new string[0] : _asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		}
		string _text = _name.Replace(" ", string.Empty).ToLower();
		foreach (string _word in s_words)
		{
			if (_text.Contains(_word.ToLower())) return true;
		}
		return false;
	}
}
