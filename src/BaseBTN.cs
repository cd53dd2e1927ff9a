using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseBTN : MonoBehaviour
{
    [SerializeField] protected Button _btn;
    [SerializeField] protected Animator _Anim;

    Action method1;
    Action method2;
    

    protected WorldManager.WorldBtnMode mode;
    internal void MStart(Action act1,Action act2)
    {
        // Each call adds another listener, so calling MStart twice makes one click fire "Pressed"
        // twice.
        method1 = act1;
        method2 = act2;
        _btn.onClick.AddListener(ButtonClicked);

    }


    void ButtonClicked()
    {
        _Anim.SetTrigger("Pressed");
        if (mode == WorldManager.WorldBtnMode.World) method1(); else if (mode == WorldManager.WorldBtnMode.Level) method2();

    }


    internal void ShowButton()
    {
        _Anim.SetTrigger("Show");
    }

    internal void HideButton()
    {
        _Anim.SetTrigger("Hide");
    }
}
