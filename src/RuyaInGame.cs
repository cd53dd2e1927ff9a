/*
 * Animates the in-game character. The intro also triggers the camera and a shake, the first three
 * levels of world 0 play their own tutorial states, and wins and losses set the camera's Win bool
 * before its EndGame trigger.
 */
using UnityEngine;

public class RuyaInGame : RUYA
{
    public Animator _CamAnim;
    public Transform goalObj;
    public Animator _SwipeCountAnim;
    internal override void StartInGame(int worldNUm, int LevelNum)
    {
        _Anim.SetTrigger("Ruya_Intro");
        _CamAnim.SetTrigger("InGame");
        _Shake.PlayShake();
        SetTutorial(worldNUm,LevelNum);
    }
    /// <summary>
    /// World 0 levels 0, 1 and 2 play their own states; levels 0 and 2 schedule NextTutorialPart
    /// after 1 s and 2 s. Other levels play Default on layer 2.
    /// </summary>
    internal void SetTutorial(int worldNUm, int LevelNum)
    {
        if(worldNUm == 0 && LevelNum == 0)
        {
            _Anim.Play("ruya-level1-hide-dreamcatchers");
            Invoke("NextTutorialPart", 1f);
        }
        else if (worldNUm == 0 && LevelNum == 1)
        {
            _Anim.Play("ruya-level2-show-just-dreamcatcher");
        }
        else if (worldNUm == 0 && LevelNum == 2)
        {
            _Anim.Play("ruya-level3-show-just-shape-dreamcatcher");
            Invoke("NextTutorialPart", 2f);
        }
        else
        {
            _Anim.Play("Default", 2);
        }
    }

    internal void FinishedTutorial()
    {
        _Anim.SetTrigger("tutExit");
    }

    internal void Shuffle()
    {
        _Anim.SetTrigger("shuffle");
    }

    internal void PoppedBubble(int numberOFBubbles)
    {
    }

    internal override void Lost()
    {
        base.Lost();
        _CamAnim.SetBool("Win", false);
        _CamAnim.SetTrigger("EndGame");
    }

    internal override void Won()
    {
        base.Won();
        _CamAnim.SetBool("Win", true);
        _CamAnim.SetTrigger("EndGame");
    }

    internal void NextTutorialPart()
    {
        _Anim.SetTrigger("TutorialTrigger");
    }

    internal void AddStarFlower()
    {
        _Anim.SetTrigger("addStar");
    }
}
