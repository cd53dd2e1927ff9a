using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A flower star riding on a seed (at its flowerPlacement). Swiping the seed away collects it;
/// the level's outro lets it go uncollected.
/// </summary>
public class FlowerStar : MonoBehaviour
{
    [SerializeField] private Animator _Anim;
    [SerializeField] private Image _StarImage;
    /// <summary>
    /// One sprite a seed colour.
    /// </summary>
    [SerializeField] private Sprite[] colourSprites;
    /// <summary>
    /// How long the collect or leave animation plays before the star hides.
    /// </summary>
    [SerializeField] private float hideTime = 1f;

    private Action<FlowerStar> collected;
    private Transform homeParent;
    private X seed;
    private int colour;

    internal bool isActive;
    internal int Colour { get => colour; }

    internal void MStart(Action<FlowerStar> collected)
    {
        this.collected = collected;
        homeParent = transform.parent;
        Hide();
    }

    internal void SetToSeed(X x)
    {
        CancelInvoke("Hide");
        isActive = true;
        seed = x;
        gameObject.SetActive(true);
        transform.SetParent(x.flowerPlacement);
        transform.localPosition = Vector3.zero;
        ChangeColour(x.colourX);
        _Anim.SetTrigger("Appear");
        x.SetFlowerStar(this);
    }

    /// <summary>
    /// The seed was swiped away: the star is collected.
    /// </summary>
    internal void Swiped()
    {
        seed = null;
        _Anim.SetTrigger("Collected");
        Leave();
        collected(this);
    }

    /// <summary>
    /// The level ended with the star still on its seed.
    /// </summary>
    internal void Finished()
    {
        seed = null;
        _Anim.SetTrigger("Finished");
        Leave();
    }

    /// <summary>
    /// True while the player's finger is on the seed.
    /// </summary>
    internal void OnSwipe(bool on)
    {
        _Anim.SetBool("OnSwipe", on);
    }

    internal void ChangeColour(int col)
    {
        colour = col;
        _Anim.SetInteger("colour", col);
        _StarImage.sprite = colourSprites[col];
    }

    /// <summary>
    /// Takes the star off its seed at once (a new attempt).
    /// </summary>
    internal void Reset()
    {
        CancelInvoke("Hide");
        if (seed != null)
        {
            seed.RemoveFlowerStar();
            seed = null;
        }
        Hide();
    }

    private void Leave()
    {
        // Off the seed, which is reused, while the animation plays where it was.
        transform.SetParent(homeParent);
        Invoke("Hide", hideTime);
    }

    private void Hide()
    {
        transform.SetParent(homeParent);
        _Anim.SetBool("OnSwipe", false);
        isActive = false;
        gameObject.SetActive(false);
    }
}
