/*
 * Banned-word check for nicknames. The words are in Resources/Table/badname.txt, one a line.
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
			s_words = _asset == null ? new string[0] : _asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}
		string _text = _name.Replace(" ", string.Empty).ToLower();
		foreach (string _line in s_words)
		{
			string _word = _line.Trim().ToLower();
			if (_word.Length > 0 && _text.Contains(_word)) return true;
		}
		return false;
	}
}
