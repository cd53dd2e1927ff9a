using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One a world, under DreamParent: the world's dream animation and the dreams of its levels.
/// </summary>
public class TheDream : MonoBehaviour
{
    [SerializeField]
    private Animator _Anim;
    public Animator _Anim_ { get { return _Anim; } }

    /// <summary>
    /// At most one dream a level.
    /// </summary>
    public List<LevelDream> dreams = new List<LevelDream>();

    internal bool DoesHaveDream(int level)
    {
        return GetDream(level) != null;
    }

    /// <summary>
    /// Null when the level has no dream.
    /// </summary>
    internal LevelDream GetDream(int level)
    {
        for (int i = 0; i < dreams.Count; i++)
        {
            if ((int)dreams[i].level == level)
            {
                return dreams[i];
            }
        }
        return null;
    }
}
