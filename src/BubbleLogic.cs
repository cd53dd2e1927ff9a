/*
 * Controls an object that can sit inside a bubble. Awake remembers its starting parent and local
 * position, and the animator is enabled only while the object is bubbled. FloatToTarget tweens it
 * onto a new parent and PopBubble plays the pop and its particles. Reset hides it and puts it back
 * at the remembered place.
 */
using UnityEngine;

public class BubbleLogic : MonoBehaviour
{
    Transform defaultParent;
    Vector3 defaultLocalPos;
    public Animator _Anim;
    void Awake()
    {
        defaultParent = transform.parent;
        defaultLocalPos = transform.localPosition;
        // The animator stays off until IsInABubble(true), so Reset can use enabled to tell whether
        // any animated state needs clearing.
        _Anim.enabled = false;
    }

    internal void IsInABubble(bool inBubble)
    {
        _Anim.enabled = inBubble;
        if (inBubble == true)
        {
            _Anim.SetBool("InBubble", inBubble);
        }
    }

    internal void Reset()
    {
        // With no animator assigned, Reset leaves the object completely as it is, including its
        // parent and active state.
        if (_Anim != null)
        {
            if (_Anim.enabled)
            {
                _Anim.SetBool("InBubble", false);
                _Anim.Play("Default");
                _Anim.enabled = false;
            }
            gameObject.SetActive(false);
            transform.SetParent(defaultParent);
            transform.localScale = Vector3.one;
            transform.localPosition = defaultLocalPos;
        }
    }

    internal void FloatToTarget(ref Transform newParent, ref float timeToFloat, ref float delay)
    {
        transform.SetParent(newParent);
        // Tweening to local zero after reparenting lands the object on the new parent's origin.
        LeanTween.moveLocal(gameObject, Vector3.zero, timeToFloat).setDelay(delay).setEase(LeanTweenType.easeInOutQuart);
        _Anim.SetTrigger("floatingToTarget");
    }

    
    public ParticleSystem _bubblePS;
    internal void PopBubble()
    {
        _Anim.SetTrigger("pop");
        _Anim.SetBool("InBubble", false);
        _bubblePS.Play();
    }
}
