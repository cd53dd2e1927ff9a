/*
 * Plays short dream animations per world and level. HasDreamOnLevel and GetShouldPlayDream query
 * each world's TheDream. The Show_Dream coroutine opens a bubble, moves that world's dream object
 * under the visible parent and plays the chosen dream for that dream's own time, then moves it
 * back and closes the bubble.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DreamParent : MonoBehaviour
{
    [SerializeField]
    Transform dreamShowParent;
    [SerializeField]
    Transform dreamHiddentParent;
    [SerializeField]
    Animator dreamBubbleAnim;
    [SerializeField] TheDream[] dreams;
    public float defaultDreamTime;

    internal bool HasDreamOnLevel(int worldNum, int level)
    {
        if (dreams[worldNum].DoesHaveDream(level))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True only when the level has a dream whose playAtStart matches the argument, so start dreams
    /// and end dreams are queried separately.
    /// </summary>
    internal bool GetShouldPlayDream(int worldNum, int level, bool playAtStart)
    {
        if (dreams[worldNum].DoesHaveDream(level) && dreams[worldNum].GetDream(level).playAtStart == playAtStart)
        {
            return true;
        }
        return false;
    }

    void Start()
    {
    }

    void Test()
    {
        ShowDream(0,0);
    }

    void ShowDream(int worldNum, int levelNum)
    {
        StartCoroutine(Show_Dream(worldNum, levelNum));
    }


    /// <summary>
    /// When a dream is passed, the level lookup is skipped, so levelNum can stay at its default.
    /// Callers must run this as a coroutine.
    /// </summary>
    internal IEnumerator Show_Dream(int worldNum, int levelNum = -1, LevelDream dream = null)
    {
        dreamBubbleAnim.SetTrigger("show");
        if(dream == null)
        {
            dream = dreams[worldNum].GetDream(levelNum);
        }
        
        // The dream appears 0.2 seconds after the bubble's show trigger, and the hide trigger
        // fires 0.2 seconds after the dream is moved back.
        yield return new WaitForSeconds(0.2f);
        dreams[worldNum].transform.SetParent(dreamShowParent);

        float waitingTime = defaultDreamTime;
        dreams[worldNum]._Anim_.SetInteger("dream", (int)dream.dreamNumber);
        dreams[worldNum]._Anim_.SetTrigger("ShowDream");
        waitingTime = dream.dreamTime;
        yield return new WaitForSeconds(waitingTime);
        dreams[worldNum].transform.SetParent(dreamHiddentParent);
        yield return new WaitForSeconds(0.2f);
        dreamBubbleAnim.SetTrigger("hide");
        yield return null;
    }
}
