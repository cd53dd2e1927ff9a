/*
 * A button base that plays a press animation and then runs one of two callbacks chosen by the mode
 * field. MStart must run before any click, since it stores both callbacks and subscribes the click
 * handler.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseBTN : MonoBehaviour
{
    [SerializeField] protected Button _btn;
    [SerializeField] protected Animator _Anim;

    Action worldAction;
    Action levelAction;
    

    protected WorldManager.WorldBtnMode mode;
    internal void MStart(Action onWorld,Action onLevel)
    {
        worldAction = onWorld;
        levelAction = onLevel;
        _btn.onClick.AddListener(ButtonClicked);

    }


    void ButtonClicked()
    {
        _Anim.SetTrigger("Pressed");
        // Modes other than World and Level only play the animation. If the callback for the chosen
        // mode is null, the call throws.
        if (mode == WorldManager.WorldBtnMode.World) worldAction(); else if (mode == WorldManager.WorldBtnMode.Level) levelAction();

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
