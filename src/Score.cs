/*
 * Plays the feedback for each scored seed. ShowScore waits, updates the goal for the colour index,
 * plays a splat, may check whether the level is done, and sends a pooled particle toward a random
 * flower. MStart builds a pool of 20 particle objects. numberOfScoresToMeasure counts the
 * ShowScore coroutines in flight, and the static ReadyToCheckScore stays false while any are
 * pending.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Score : MonoBehaviour {

	public static bool ReadyToCheckScore = true;

	[SerializeField] private Game _Game;
	[SerializeField] private RoundManagerChecks _RMC;
	[SerializeField] private SoundBehaviours _sound;

	public GameObject particlesPop;

	public Sprite[] colorSprites;
	public Transform ScoreHolders;

	public Ruya_Points _RuyaPoints;

	private int numberOfScoresToMeasure = 0;

	public Goal _Goal;

	public PlaySoundChild _Sound;

	float swipeTimer;
	bool JustSwiped = false;
	Sprite GetSpriteViaColour(int col) {
		return colorSprites [col];
	}
	[SerializeField] FlowerSpawnLogic[] _GoalFlowerSpawn;
	public Transform particleParent;
	/// <summary>
	/// The pool is fixed at 20. When all 20 are active, FindAvailableParticles returns null and
	/// ShowScore takes its error branch.
	/// </summary>
	ParticleScript[] particles = new ParticleScript[20];
	internal void MStart () {
		AddScores ();
		_RuyaPoints.MStart ();
	}
	/// <summary>
	/// JustSwiped clears one second after the latest score, and only unpaused time counts toward
	/// that second.
	/// </summary>
	void Update() {
		if (_Game.IsPaused == false) {
			if(JustSwiped) {
				swipeTimer += Time.deltaTime;
				if(swipeTimer >= 1) {
					JustSwiped = false;
				}
			}
		}
	}

	void AddScores() {
		for (int i = 0; i < particles.Length; i++) {
			GameObject particleObject = Instantiate (particlesPop, Vector3.zero, Quaternion.identity, particleParent);
			particles [i] = particleObject.GetComponent<ParticleScript> ();
			particleObject.SetActive (false);
		}
	}

	public IEnumerator ShowScore (Vector3 startWorldPos, float waitingTime, bool fromSwiping, int _xCol) {
		// The count rises before the wait, so overlapping calls keep ReadyToCheckScore false until
		// the last one ends. For example, with two calls the count goes 2, then 1, then 0, and the
		// flag resets only at 0.
		numberOfScoresToMeasure++;
		ReadyToCheckScore = false;
		


		yield return new WaitForSeconds (waitingTime);

		_Goal.UpdateGoalText(_xCol);
		_sound.PlayOneSplat ();
		JustSwiped = true;
		swipeTimer = 0;

		// Level completion is checked only while the game reports the round as ready.
		if (_Game.RoundReady)
			_RMC.CheckAchievedLevel (true);

		ParticleScript particle = FindAvailableParticles ();
		RuyaFlower flower = _RuyaPoints.FindRandomRuyaFlower ();

		if (flower != null && particle != null) {
			// _xCol indexes both _GoalFlowerSpawn and colorSprites, so each array needs an entry
			// for every colour index.
			_GoalFlowerSpawn [_xCol].SetSeedPop (startWorldPos, 3.0f, ref particle, ref flower, GetSpriteViaColour (_xCol));

		} else {
			Debug.LogError ("Ran Out Of Flowers");
		}

		numberOfScoresToMeasure--;
		// The count is clamped at zero before ReadyToCheckScore is set back to true.
		if (numberOfScoresToMeasure <= 0) {
			numberOfScoresToMeasure = 0;
			ReadyToCheckScore = true;
		}
	}

	ParticleScript FindAvailableParticles() {
		for (int i = 0; i < particles.Length; i++) {
			ParticleScript particle = particles [i];

			if (particle.isActive == false)
				return particle;
		}
		return null;
	}

	internal void LevelReset () {
		_RuyaPoints.LevelReset ();

	}
	internal void LevelFailed (ref float timeToWait) {
		_RuyaPoints.LevelFailed(ref timeToWait);
	}


}
