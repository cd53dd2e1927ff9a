/*
 * Controls the win panel: it shows the score and star rating through the animator and plays the
 * completion music. The starting y is recorded in Awake so ResetPos can restore it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WinPanel : MonoBehaviour
{
    private float defaultPos;
    public PlaySoundChild starSFX;
    public SoundBehaviours _SoundBehaviours;
    public PlaySoundChild playLevelCompleteMSC;
    private Animator _Anim;
    public Transform roundDefaultLoc;

    public Text totalScoreText;

    void Awake()
    {
        defaultPos = transform.position.y;
        _Anim = GetComponent<Animator>();
    }
    public void Show_Panel(int score, int totalScoreTM, int ratingNum)
    {
        totalScoreText.text = score.ToString();
        _Anim.SetBool("Show", true);
        _Anim.SetInteger("Stars", ratingNum);
        playLevelCompleteMSC.PlayClip(3);
        SoundController.Instance.RemoveOldSound();
    }

    private void DelayStarSound(int starNum)
    {
        // Clip index grows with the star, so star 1 plays clip 7.
        starSFX.PlayClip(6 + starNum);
    }

    private void ResetPos()
    {
        _Anim.SetBool("Show", false);
        _Anim.SetInteger("Stars", 1);
        transform.position = new Vector3(transform.position.x, defaultPos, transform.position.z);
    }
}
