// Stand-in for the engine's scene assets: small helpers that the scene builders use to make UI
// objects and to fill serialized fields, as a scene file would.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Kit
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static GameObject Obj(string name, GameObject parent, bool active = true) { return Obj(name, parent.transform, active); }

    /// <summary>Sets a serialized field (any visibility) or a property, as the scene file does.</summary>
    public static T Set<T>(this T target, string member, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var field = t.GetField(member, flags);
            if (field != null) { field.SetValue(target, value); return target; }
            var property = t.GetProperty(member, flags);
            if (property != null) { property.SetValue(target, value); return target; }
        }
        throw new MissingMemberException(target.GetType().Name, member);
    }

    public static Text Label(GameObject parent, string name, string text = "")
    {
        var label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Img(GameObject parent, string name, bool active = true)
    {
        return Obj(name, parent, active).AddComponent<Image>();
    }

    /// <summary>A button with an image and a label, bound to the handler it stands for.</summary>
    public static Button Btn(GameObject parent, string name, string label, UnityAction onClick = null, bool active = true)
    {
        var go = Obj(name, parent, active);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        Label(go, name + "Label", label);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static Animator Anim(GameObject go, RuntimeAnimatorController controller = null)
    {
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    public static T Load<T>(string path) where T : UnityEngine.Object { return Resources.Load<T>(path); }

    public static Camera Camera(string name, GameObject parent = null, string tag = "MainCamera")
    {
        var go = parent == null ? new GameObject(name) : Obj(name, parent);
        go.tag = tag;
        return go.AddComponent<Camera>();
    }
}
