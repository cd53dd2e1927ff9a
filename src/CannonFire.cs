/*
 * Fires the next seed from XManager into a target cell. ReadyShot claims the seed, registers it in
 * the cell and starts DoShot. DoShot waits until the seed is ready, pushes a launcher from
 * SeedThrowManager with a force whose sideways part grows with the angle to the cell, and sets the
 * thrower's animation from how far left or right the cell lies. The canShoot and isShooting flags
 * block another shot until 0.2 seconds after launch. Once the launcher starts falling, the seed is
 * launched toward its cell and slides are checked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonFire : MonoBehaviour
{
    [SerializeField] XManager XMScript;
    [SerializeField] PlaySoundChild _PlayChild;

    public bool isShooting = false;
    X xBullet;

    [SerializeField]
    SoundBehaviours _Sounds;

    public Animator _RuyaAnim;
    const int DROP = 0;
    const int RISE = 1;

    [SerializeField] SeedThrowManager _SeedThrowManager;

    GridCell targetGridCell;
    public GridCell TargetGridCell
    {
        get
        {
            return targetGridCell;
        }
        set
        {
            targetGridCell = value;
        }
    }

    [SerializeField] GridRestructure _GridRestructure;
    /// <summary>
    /// strengthOfThrow multiplies the whole force, while strengthToApply scales only its sideways
    /// part (see DoShot).
    /// </summary>
    public float strengthOfThrow;
    public float strengthToApply;
    void Start()
    {
        canShoot = true;
        _SeedThrowManager.MStart();
    }

    public void OverRideFire(bool fromRuya = false)
    {
        ReadyShot(fromRuya);
    }

    public bool canShoot = true;
    public void ResetFire()
    {
        canShoot = true;
        isShooting = false;
    }

    void ReadyShot(bool fromRuya)
    {
        // A shot needs both flags clear; DoShot calls ResetFire 0.2 seconds after the push, which
        // reopens firing.
        if (canShoot && !isShooting)
        {
            canShoot = false;
            isShooting = true;
            xBullet = XMScript.TheNextX;
            
            xBullet._Animator.SetTrigger("Dropping");

            xBullet.Cell_ = TargetGridCell;
            // The seed is registered in its target cell right away, before it has flown there.
            xBullet.Cell_.AddX(xBullet, xBullet.colourX, true);
            xBullet.hasShot = true;
            xBullet.isGoingToHaveBubble = TargetGridCell.backgroundScript._hasBubble;
            xBullet.gameObject.SetActive(true);
            StartCoroutine(DoShot(xBullet));

            if(fromRuya == false)
            {
                _Sounds.PlayTapSFX();
            }
        }
    }



    IEnumerator DoShot(X _X)
    {
        while (_X.readyToBounce == false)
        {
            yield return null;
        }
        _PlayChild.PlayClip(9);
        _Sounds.PlayVoice();
        LeanTween.cancel(_X.gameObject);
        Launcher launcher = _SeedThrowManager.FindAvailableLauncher();
        launcher.transform.position = _X.seedParentTransform.position;
        // This is the unsigned angle from straight down to the direction of the cell, from 0 to
        // 180 degrees. Its side is set below from the sign of diff.
        float angle = AngleBetweenVector2(launcher.transform.position, _X.Cell_.background.position);
        float strength = strengthOfThrow;
        // diff ends up as the cell's x minus the thrower's x. Example: thrower at 1.0 and cell at
        // 1.6 give 0.6, so strength 2; cell at 0.8 gives -0.2, so strength -1 and the angle is
        // negated.
        float diff = _RuyaAnim.transform.position.x - _X.Cell_.cellPosition.x;
        diff *= -1;
        // Within 0.1 on either side the throw goes straight up, because an angle of 0 removes the
        // sideways force.
        if (diff > -0.1f && diff < 0.1f)
        {
            _RuyaAnim.SetInteger("ThrowStrength", 0);
            angle = 0f;
        }
        else if (diff >= 0.1f)
        {
            if (diff >= 0.5f)
            {
                _RuyaAnim.SetInteger("ThrowStrength", 2);
            }
            else
            {
                _RuyaAnim.SetInteger("ThrowStrength", 1);
            }
        }
        else if (diff <= -0.1f)
        {
            angle *= -1;
            if (diff <= -0.5f)
            {
                _RuyaAnim.SetInteger("ThrowStrength", -2);
            }
            else
            {
                _RuyaAnim.SetInteger("ThrowStrength", -1);
            }
        }
        _RuyaAnim.SetInteger("faceThrow", Random.Range(0, 2));
        _RuyaAnim.SetTrigger("headMove");
        _RuyaAnim.SetTrigger("Throw");
        launcher._rigidBody.isKinematic = false;
        // Example: 45 degrees becomes 0.5. With strengthOfThrow 2 and strengthToApply 0.5, x
        // becomes 0.5, and the force (0.5, 1, 0) times 2 is (1, 2, 0).
        angle = angle / 90f;
        Vector3 forceApplied = Vector3.up;
        angle = angle * strength * strengthToApply;
        forceApplied.x += angle;
        
        launcher._rigidBody.AddForce(forceApplied * strength);
        _X.SnapScript_.SetToLauncher(ref launcher);
        
        XMScript.FinishedWithX();
        _X.isBelowSlide = CheckIfSlideBelow(_X.Cell_);
        if(_X.isBelowSlide == true)
        {
            XManager.numberBelowSlides++;
        }
        // Firing reopens here while the rest of this shot carries on.
        yield return new WaitForSeconds(0.2f);
        ResetFire();
        // Waits until the launcher reaches its peak, then measures the angle again from the new
        // position before the seed is launched.
        yield return new WaitUntil(() => launcher._rigidBody.velocity.y <= 0);
        angle = AngleBetweenVector2(launcher.transform.position, _X.Cell_.background.position);
        launcher.SetPositionOfLauncher(_X.seedParentTransform.position, angle);
        _X.SnapScript_.Launch();
        yield return StartCoroutine(_GridRestructure.CheckSlides(false));
        yield return null;
    }

    bool CheckIfSlideBelow(GridCell cell_)
    {
        // Only the cell directly below (row minus one) is checked, and a missing cell counts as no
        // slide.
        GridCell lowerCell = XMScript.FindCell(cell_.row - 1, cell_.column);

        if(lowerCell != null)
        {
            if(lowerCell.gridState == (int)XManager.GridStateNumbers.Slide_Left || lowerCell.gridState == (int)XManager.GridStateNumbers.Slide_Right)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Both points are taken as Vector2, so z is dropped before the angle is measured.
    /// </summary>
    float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
    {
        Vector3 direction = vec2 - vec1;
        return Vector3.Angle(Vector3.down, direction);
    }
}
