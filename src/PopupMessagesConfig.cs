using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The popup messages that code shows by key.
/// </summary>
public class PopupMessagesConfig : ScriptableObject
{
    [Serializable]
    public class KeyedMessage
    {
        public string key;
        public PopupMessage message;
    }

    public List<KeyedMessage> messages;

    public PopupMessage GetMessage(string key)
    {
        return messages.Find(m => m.key == key).message;
    }
}
