// The scripts name the popup message both as GenericPopupManager.PopupMessage and as plain PopupMessage.
global using static GenericPopupManager;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the one popup panel, either with a given message or with a keyed message from the data.
/// </summary>
public class GenericPopupManager : Singleton<GenericPopupManager>
{
    /// <summary>
    /// The texts of one popup. A button shows only when its callback is given; empty button texts use
    /// the default labels.
    /// </summary>
    [Serializable]
    public class PopupMessage
    {
        public string title;
        public string message;
        public string okText;
        public Sprite imageSprite;
        public bool hasCoinIcon;
        public string cancelText;

        public PopupMessage()
        {
        }

        public PopupMessage(string title, string message, string okText, Sprite imageSprite = null, bool hasCoinIcon = false, string cancelButtonText = null)
        {
            this.title = title;
            this.message = message;
            this.okText = okText;
            this.imageSprite = imageSprite;
            this.hasCoinIcon = hasCoinIcon;
            this.cancelText = cancelButtonText;
        }
    }

    [SerializeField]
    private GenericPopupPanel popupPanel;
    [SerializeField]
    private PopupMessagesConfig popupMessages;

    public bool isShown;

    private void Awake()
    {
        Immortalize();
    }

    public void Show(PopupMessage popupMessage, Action onOk = null, Dictionary<string, string> replace = null, Action onCancel = null, bool showShine = false, bool showCoin = false)
    {
        popupMessage.hasCoinIcon |= showCoin;
        popupPanel.Show(popupMessage, onOk, replace, onCancel, showShine);
    }

    /// <summary>
    /// The keyed message's coin icon shows only when showCoin is left true.
    /// </summary>
    public void Show(string key, Action onOk = null, Dictionary<string, string> replace = null, Action onCancel = null, bool showCoin = true)
    {
        var message = popupMessages.GetMessage(key);
        Show(new PopupMessage(message.title, message.message, message.okText, message.imageSprite, message.hasCoinIcon && showCoin, message.cancelText), onOk, replace, onCancel);
    }
}
