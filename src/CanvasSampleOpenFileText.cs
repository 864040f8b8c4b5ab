/*
 * Lets a button open a native single-file dialog filtered to txt files and shows the chosen file's
 * contents in the output Text, loaded by a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
	public Text output;

	public void OnPointerDown(PointerEventData eventData) {}

	// Use this for initialization
	void Start ()
	{
		var button = GetComponent<Button> ();
		button.onClick.AddListener (OnClick);
	}

	void OnClick()
	{
		var paths = StandaloneFileBrowser.OpenFilePanel ("Title", "", "txt", false);
		if (paths.Length > 0) 
		{
			// The local path becomes an absolute file URI so WWW can read it. Only the first
			// selection counts.
			StartCoroutine (OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
		}
	}

	private IEnumerator OutputRoutine(string url)
	{
		var loader = new WWW(url);
		yield return loader;
		output.text = loader.text;
	}
}
