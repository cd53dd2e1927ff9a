using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A flower on Ruya's horn: the one in the level (RuyaFlower) and its partner on the map
/// (RuyaFlowerInMenu) share this part.
/// </summary>
public class Flower : MonoBehaviour
{
    [SerializeField] protected Animator _Anim;
    [SerializeField] protected PlaySoundChild _ObjectSounds;
    /// <summary>
    /// The part that moves; its start position on the horn is kept in defaultPosition.
    /// </summary>
    [SerializeField] internal Transform flowerTransform;
    /// <summary>
    /// The blossom, hidden until the flower opens.
    /// </summary>
    [SerializeField] protected Image FlowerTypeSpriteImage;

    protected Vector3 defaultPosition;
    internal bool isOnHorn;
    protected Flower _partnerFlower;

    internal virtual void MStart()
    {
        defaultPosition = flowerTransform.localPosition;
        isOnHorn = false;
        FlowerTypeSpriteImage.gameObject.SetActive(false);
    }

    internal void OnHorn()
    {
        isOnHorn = true;
    }

    /// <summary>
    /// The blossom takes the sprite of the seed colour that grew it.
    /// </summary>
    internal void SetHornFlower(Sprite sprite)
    {
        FlowerTypeSpriteImage.sprite = sprite;
    }

    internal void SetPartner(Flower partner)
    {
        _partnerFlower = partner;
    }
}
