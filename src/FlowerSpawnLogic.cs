using UnityEngine;

/// <summary>
/// One a seed colour. A scored seed's particle flies from the seed to a flower on Ruya's horn,
/// which then blossoms in the seed's colour; the colour's goal statue shows a flower for each
/// spirit it takes in.
/// </summary>
public class FlowerSpawnLogic : MonoBehaviour
{
    /// <summary>
    /// Plays one flower at the goal statue.
    /// </summary>
    [SerializeField] private ParticleSystem _StatueFlowerPS;

    internal void SetSeedPop(Vector3 from, float time, ref ParticleScript particle, ref RuyaFlower flower, Sprite sprite)
    {
        ParticleScript seedParticle = particle;
        RuyaFlower hornFlower = flower;

        seedParticle.isActive = true;
        seedParticle.gameObject.SetActive(true);
        seedParticle.transform.position = from;
        seedParticle.Ps.Play();
        LeanTween.move(seedParticle.gameObject, hornFlower.flowerTransform.position, time).setEase(LeanTweenType.easeInOutQuart).setOnComplete(() =>
        {
            seedParticle.Ps.Stop();
            seedParticle.isActive = false;
            seedParticle.gameObject.SetActive(false);
            hornFlower.BlossomFlower(sprite);
            hornFlower.OnHorn();
        });
    }

    internal void SpawnOneFlower()
    {
        _StatueFlowerPS.Play();
    }
}
