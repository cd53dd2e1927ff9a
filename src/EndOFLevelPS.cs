using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward round's particles: SetParticles takes the cells to reward, each AnimateParticles
/// sends one particle from here to the next of them, and completed turns true when all have
/// arrived.
/// </summary>
public class EndOFLevelPS : MonoBehaviour
{
    /// <summary>
    /// A GameObject with a ParticleSystem; copies are made as more are needed at once.
    /// </summary>
    [SerializeField] private GameObject particlePrefab;
    [SerializeField] private PlaySoundChild _Sound;
    /// <summary>
    /// The three reward sounds are clips firstClipId to firstClipId + 2.
    /// </summary>
    [SerializeField] private int firstClipId;
    [SerializeField] private float flightTime = 0.6f;

    internal bool completed = true;

    private List<GridCell> cells = new List<GridCell>();
    private List<ParticleSystem> pool = new List<ParticleSystem>();
    private List<ParticleSystem> flying = new List<ParticleSystem>();
    private int nextCell;
    private int arrived;

    internal void SetParticles(List<GridCell> rewardCells)
    {
        cells.Clear();
        cells.AddRange(rewardCells);
        nextCell = 0;
        arrived = 0;
        completed = cells.Count == 0;
    }

    /// <summary>
    /// sound (0 to 2) picks the reward sound.
    /// </summary>
    internal void AnimateParticles(int sound)
    {
        if (nextCell >= cells.Count)
        {
            return;
        }
        GridCell cell = cells[nextCell];
        nextCell++;

        _Sound.PlayClip(firstClipId + sound);
        ParticleSystem ps = GetParticle();
        flying.Add(ps);
        ps.gameObject.SetActive(true);
        ps.transform.position = transform.position;
        ps.Play();
        LeanTween.move(ps.gameObject, cell.cellPosition, flightTime).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            ps.Stop();
            ps.gameObject.SetActive(false);
            flying.Remove(ps);
            arrived++;
            if (arrived >= cells.Count)
            {
                completed = true;
            }
        });
    }

    private ParticleSystem GetParticle()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (!flying.Contains(pool[i]))
            {
                return pool[i];
            }
        }
        GameObject temp = (GameObject)Instantiate(particlePrefab, transform.position, Quaternion.identity, transform);
        ParticleSystem ps = temp.GetComponent<ParticleSystem>();
        pool.Add(ps);
        return ps;
    }
}
