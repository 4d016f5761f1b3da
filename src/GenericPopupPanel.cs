/*
 * Shows a reusable popup with a title, message, optional OK and cancel buttons, an optional image,
 * coin icon and shine, then animates out and deactivates. Show fills the texts and stores the
 * callbacks, and a button is hidden when its callback is null. OK, Close and Escape all go through
 * Exit, which plays the out animation and waits a quarter second. It then deactivates the object,
 * clears the manager's shown flag and raises onExitEvent, while isExiting makes extra clicks
 * during that wait do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

/*
 * Controls the display of GenericPopupPanel
 */
public class GenericPopupPanel : MonoBehaviour
{
	public Text titleText;
	public Text messageText;
	public Text okText;
	public Text cancelText;
	public Image image;
	public Image coinIcon;

	public GameObject shineRay;

	public Action onOkClick;
	public Action onCancelClick;

    public UnityEvent onExitEvent;

	Coroutine exitCoroutine;
	bool isExiting;

	void Awake()
	{
		// The first camera in FindObjectsOfType order whose culling mask contains this layer is
		// given to the child canvas; on layer 5 the bitmask is 32. If no camera matches, the
		// canvas camera is left as it was.
		var cameras = FindObjectsOfType<Camera>();
		int bitmask = 1 << gameObject.layer;
		for( int i = 0, length = cameras.Length; i < length; i++ )
		{
			Camera c = cameras[i];
			if( ( c.cullingMask & bitmask ) > 0 )
			{
                GetComponentInChildren<Canvas>().worldCamera = c;
				break;
			}
		}
	}


	void Update()
	{
		// Escape acts as cancel and runs the cancel callback.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Close();
		}
	}

    public void Show(PopupMessage popupMessage, Action _onOkClick = null, Dictionary<string, string> replaceStrings = null, Action _onCancelClick = null, bool showShine=false)
	{
		// Other screens, such as the options panel, read this flag to ignore Escape while a popup
		// is up.
		Singleton<GenericPopupManager>.Instance.isShown = true;
		if(shineRay != null)
        {
			shineRay.SetActive(showShine);
        }
        if (coinIcon != null)
        {
            coinIcon.gameObject.SetActive(popupMessage.hasCoinIcon);
        }
		onOkClick = _onOkClick;
		onCancelClick = _onCancelClick;

		string localizedTitle = popupMessage.title;
		string localizedMessage = popupMessage.message;
		// Each key is replaced in both texts; key [coins] with value 50 turns "Get [coins]" into
		// "Get 50". The title is uppercased after replacement.
		if( replaceStrings != null )
		{
			foreach( var replacer in replaceStrings )
			{
				localizedTitle = localizedTitle.Replace(replacer.Key, replacer.Value);
				localizedMessage = localizedMessage.Replace(replacer.Key, replacer.Value);
			}
		}
		titleText.text = localizedTitle.ToUpper();
		messageText.text = localizedMessage;
		if (onOkClick == null)
		{
			okText.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			okText.transform.parent.gameObject.SetActive(true);
			okText.text = popupMessage.okText.HasValue() ? popupMessage.okText : "OK";
		}

		if (cancelText)
		{
			if (onCancelClick == null)
			{
				cancelText.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				cancelText.transform.parent.gameObject.SetActive(true);
				cancelText.text = popupMessage.cancelText.HasValue() ? popupMessage.cancelText : "CANCEL";
			}
		}

		if( image != null && popupMessage.imageSprite != null )
		{
			image.sprite = popupMessage.imageSprite;
		}
		// Showing again during an exit cancels the pending deactivation, so the popup stays up
		// with the new content.
		if(exitCoroutine != null)
		{
			StopCoroutine(exitCoroutine);
		}
		isExiting = false;
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("TransitionIn");
	}

	public void OnOkClick()
	{
		if(isExiting)
		{
			return;
		}
		Exit();
		MasterAudio.PlaySoundAndForget("ui_buttonclick");
		// Exit starts before the callback runs, so a callback that calls Show again cancels that
		// exit and keeps the popup open.
		if( onOkClick != null )
		{
			onOkClick.Invoke();
		}
	}

	public void Close()
	{
		if( isExiting )
		{
			return;
		}
		Exit();
		MasterAudio.PlaySoundAndForget("ui_buttonclick");
		if( onCancelClick != null )
		{
			onCancelClick.Invoke();
		}
	}

	private void Exit()
	{
		if(isExiting)
		{
			return;
		}
		GetComponent<Animator>().SetTrigger("TransitionOut");
		exitCoroutine = StartCoroutine(Exiting());
	}

	IEnumerator Exiting()
	{
		isExiting = true;
		yield return new WaitForSeconds(0.25f);
        this.gameObject.SetActive(false);

		Singleton<GenericPopupManager>.Instance.isShown = false;
		isExiting = false;
        onExitEvent.Invoke();
    }
}
