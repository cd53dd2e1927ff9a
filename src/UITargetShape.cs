using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the shape the player has to trace (ShapeManager's current target, an index into
/// ShapeManager._ShapeNames and ShapeNumbers).
/// </summary>
public class UITargetShape : MonoBehaviour
{
    [SerializeField] private Animator _Anim;
    [SerializeField] private Image _ShapeImage;
    [SerializeField] private Text _ShapeName;
    /// <summary>
    /// One sprite a shape, in ShapeManager.ShapeNumbers order.
    /// </summary>
    [SerializeField] private Sprite[] shapeSprites;
    /// <summary>
    /// How long the old shape takes to leave before the next one shows.
    /// </summary>
    [SerializeField] private float changeTime = 0.3f;

    private int firstShape;
    private bool showing;

    /// <summary>
    /// Keeps the level's first target for SetInitiateShapes.
    /// </summary>
    internal void InitiateShapes(int shape)
    {
        firstShape = shape;
    }

    /// <summary>
    /// ShapeManager starts this before it loads the level's shapes, so it waits a frame for
    /// InitiateShapes and then brings the first target in.
    /// </summary>
    internal IEnumerator SetInitiateShapes()
    {
        yield return null;
        showing = true;
        SetShape(firstShape);
        _Anim.SetBool("Show", true);
        _Anim.SetTrigger("Intro");
    }

    internal IEnumerator ShowNextShape(int shape)
    {
        _Anim.SetTrigger("Next");
        yield return new WaitForSeconds(changeTime);
        SetShape(shape);
    }

    internal void WrongShape()
    {
        _Anim.SetTrigger("Wrong");
    }

    /// <summary>
    /// The reward round needs no target; the next level's SetInitiateShapes shows it again.
    /// </summary>
    internal void HideShape()
    {
        showing = false;
        _Anim.SetBool("Show", false);
        _ShapeImage.gameObject.SetActive(false);
        _ShapeName.text = string.Empty;
    }

    private void SetShape(int shape)
    {
        _Anim.SetInteger("Shape", shape);
        _ShapeImage.sprite = shapeSprites[shape];
        if (showing)
        {
            _ShapeImage.gameObject.SetActive(true);
            _ShapeName.text = ShapeManager._ShapeNames[shape];
        }
    }
}
