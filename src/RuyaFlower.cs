/*
 * A flower on the in-game character, paired both ways with a menu flower. Blossoming puts the
 * sprite on both, marks the menu partner as activated so it takes part in the win display, and
 * plays the activation. LevelReset hides the sprite and restores the default position 2 s later.
 */
using UnityEngine;

public class RuyaFlower : Flower
{
    private Ruya_Points _parent;

    internal void SetParent(Ruya_Points p, RuyaFlowerInMenu partner)
    {
        _parent = p;
        SetPartner(partner);
        partner.SetPartner(this);
    }

    void ReturnFlower()
    {
        _parent.PlaceFlowerBack(this);
    }

    internal void BlossomFlower(Sprite _Sprite)
    {
        SetHornFlower(_Sprite);
        (_partnerFlower as RuyaFlowerInMenu).SetHornFlower(_Sprite);
        (_partnerFlower as RuyaFlowerInMenu).activated = true;
        FlowerTypeSpriteImage.gameObject.SetActive(true);
        _Anim.SetTrigger("Activate");
        _ObjectSounds.PlayClip(3);
        transform.SetAsLastSibling();
    }

    internal void LevelReset()
    {
        // Invoke finds the method by its name string, so renaming SetPosition breaks this call.
        base.Invoke("SetPosition", 2f);
        FlowerTypeSpriteImage.gameObject.SetActive(false);
    }

    void SetPosition()
    {
        _Anim.SetTrigger("Default");
        flowerTransform.localPosition = defaultPosition;
        isOnHorn = false;
    }
    internal void SetPhysics()
    {
        _Anim.SetTrigger("Fall");
        isOnHorn = false;
    }
}
