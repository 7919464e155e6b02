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
			// 읽을 때 한 번만 다듬는다 (빈칸만 있던 줄은 빈 단어가 된다)
			s_words = _asset == null ? new string[0] : Array.ConvertAll(_asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), _w => _w.Trim().ToLower());
		}
		string _text = _name.Replace(" ", string.Empty).ToLower();
		foreach (string _word in s_words)
		{
			if (_word.Length > 0 && _text.Contains(_word)) return true;
		}
		return false;
	}
}
