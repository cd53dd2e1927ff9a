/*
 * A flower on the world character with a rigidbody. It sits kinematic on the horn; FlyOffHorn
 * reparents it and turns physics on, and Reset puts it back on the horn with physics off and the
 * sprite hidden.
 */
using UnityEngine;

public class RuyaFlowerInMenu : Flower
{
    public Rigidbody rb;
    internal bool activated;

    internal override void MStart()
    {
        base.MStart();
        OnHorn();
        rb.isKinematic = true;
    }

    internal void ActivateFromHorn()
    {
        _Anim.SetTrigger("Fall");
        isOnHorn = false;
    }

    internal void FlyOffHorn(ref Transform parent)
    {
        flowerTransform.SetParent(parent);
        // x and y are zeroed, so only the z part of a random point in the unit sphere remains,
        // scaled by 0.8.
        Vector3 dir = Random.insideUnitSphere;
        dir.y = 0;
        dir.x = 0;
        rb.isKinematic = false;
        rb.AddForce(dir * 0.8f);
    }

    internal void Reset(ref Transform parent)
    {
        activated = false;
        flowerTransform.SetParent(parent);
        rb.isKinematic = true;
        rb.velocity = Vector3.zero;
        flowerTransform.localPosition = defaultPosition;
        FlowerTypeSpriteImage.gameObject.SetActive(false);
        isOnHorn = true;
        _Anim.SetTrigger("Default");
    }

    internal void ShowFlower()
    {
        _Anim.SetTrigger("Activate");
        FlowerTypeSpriteImage.gameObject.SetActive(true);
    }
}
