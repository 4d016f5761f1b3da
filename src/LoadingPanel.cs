/*
 * Loading overlay hidden on Awake; ShowLoading shows the given text uppercased, or LOADING... when
 * the text has no value, and HideLoading only deactivates the overlay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UI.Abstract;

/*
 * Controls the displaying of the loading panel
 */
public class LoadingPanel : Screen<LoadingPanel>
{
	[SerializeField]
	private GameObject loadingScreen;
	[SerializeField]
	private Text loadingText;

	private void Awake()
	{
		HideLoading();
	}

	public void ShowLoading(string loadingText)
	{
		this.loadingText.text = loadingText.HasValue() ? loadingText.ToUpper() : "LOADING...";
		loadingScreen.SetActive(true);
	}

	public void HideLoading()
	{
		loadingScreen.SetActive(false);
	}
}
