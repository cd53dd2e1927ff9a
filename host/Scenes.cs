// The scenes, built in code as the engine's loader would build them from the saved scenes: objects, components,
// the Inspector's field values, the button events and the animation events the scripts wait on. Missing art is a
// blank placeholder (named sprites, clips and materials).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    public const int Loader = 0;
    public const int Game = 1;
    public const int EndNarrative = 2;
    public const int VibrationTest = 3;

    public static void Register()
    {
        SceneManager.Register("Loader", Loader, LoaderScene.Build);
        SceneManager.Register("GameScene", Game, () => new GameScene().Build());
        SceneManager.Register("End-Narrative", EndNarrative, LoaderScene.BuildEndNarrative);
        SceneManager.Register("VibrationTest", VibrationTest, LoaderScene.BuildVibrationTest);
    }

    /// A new object under a parent (null: a root), with components.
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// A UI object (RectTransform) under a parent, with components.
    public static GameObject UI(string name, Transform parent, params Type[] components)
    {
        var types = new Type[components.Length + 1];
        types[0] = typeof(RectTransform);
        Array.Copy(components, 0, types, 1, components.Length);
        return Obj(name, parent, types);
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent, typeof(T)).GetComponent<T>();
    }

    public static T AddUI<T>(string name, Transform parent) where T : Component
    {
        return UI(name, parent, typeof(T)).GetComponent<T>();
    }

    /// A button whose click runs the given event, as the Inspector's OnClick list would.
    public static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        Button b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (onClick != null)
        {
            b.onClick.AddListener(onClick);
        }
        return b;
    }

    public static Text Txt(string name, Transform parent, string text = "")
    {
        Text t = AddUI<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// Sets a field as the Inspector would (private [SerializeField] ones too).
    public static T Set<T>(T target, string field, object value)
    {
        return Inspector.Set(target, field, value);
    }

    public static Sprite[] Sprites(string prefix, int n)
    {
        var s = new Sprite[n];
        for (int i = 0; i < n; i++)
        {
            s[i] = new Sprite { name = prefix + i };
        }
        return s;
    }

    public static AudioClip[] Clips(string prefix, int n)
    {
        var c = new AudioClip[n];
        for (int i = 0; i < n; i++)
        {
            c[i] = new AudioClip { name = prefix + i };
        }
        return c;
    }

    /// A holder for prefabs: inactive, so what lies under it never comes alive and Find never sees it.
    public static Transform PrefabHolder(string name)
    {
        GameObject holder = Obj(name, null);
        holder.SetActive(false);
        return holder.transform;
    }
}
