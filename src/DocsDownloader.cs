/*
 * Downloads text in a coroutine from a URL, or from one Google Sheets tab exported as CSV, and
 * exposes it through Text once it has arrived.
 */
using UnityEngine;
using System.Collections;


public class DocsDownloader : MonoBehaviour {
	string url;
	string text;
	bool loadDone;

	public string Text {
		get {
			if (loadDone) {
				return text;
			} else {
				return null;
			}
		}
	}

    IEnumerator LoadData() {
        using (WWW www = new WWW(url)) {
            yield return www;
            // A failed download is not done: Text stays null.
            if (www.error != null) {
                yield break;
            }
            this.text = www.text;
        }
        Debug.Log(text);
        this.loadDone = true;
    }

	public void LoadDocs(string fileId, string sheetId)
	{
		// fileId and sheetId are concatenated without escaping, and gid selects the sheet tab.
		string url = "https://docs.google.com/spreadsheets/d/" + fileId + "/export?format=csv&id=" + fileId + "&gid=" + sheetId;
		this.LoadDocs (url);
	}

	public void LoadDocs(string url)
	{
		// Each call starts another coroutine, and loadDone is not reset, so Text keeps returning
		// the earlier result until the new download replaces it.
		this.url = url;
        StartCoroutine(LoadData());
	}
}
