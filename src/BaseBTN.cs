using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseBTN : MonoBehaviour
{
    [SerializeField] Button _btn;
    [SerializeField] Animator _Anim;

    Action method1;
    Action method2;
    

    WorldManager.WorldBtnMode mode;
    internal void MStart(Action act1,Action act2)
    {
        // Each call adds another listener, so calling MStart twice makes one click fire "Pressed"
        // twice.
        _btn.onClick.AddListener(ButtonClicked);

    }


    void ButtonClicked()
    {
        _Anim.SetTrigger("Pressed");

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
