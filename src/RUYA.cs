/*
 * Drives a character Animator through named triggers for the intro, tap, purchase and exit states,
 * and a snow Animator through a bool. On Start, one shared PointerClick entry is added to every
 * assigned EventTrigger. MStart then runs as a virtual hook for subclasses.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class RUYA : MonoBehaviour {

	[SerializeField] Animator _SnowAnim;

	public Animator _Anim;

	public PerlinShake _Shake;

	[SerializeField] EventTrigger[] trigger;

	void Start () {
		EventTrigger.Entry myClick = new EventTrigger.Entry ();
		myClick.eventID = EventTriggerType.PointerClick;
		myClick.callback.AddListener ((eventData) => {
			PointerClicked();
		});
		for (int i = 0; i < trigger.Length; i++) {
			trigger [i].triggers.Add (myClick);
		}
		MStart ();
	}
	protected virtual void MStart () {
		
	}
	void PointerClicked () {
		_Anim.SetTrigger ("Tapped");
	}
	internal void PurchasedAnim () {
		_Anim.SetTrigger ("Purchased");
	}
	/// <summary>
	/// The intro also starts a camera shake using the PerlinShake component's currently stored
	/// duration, speed and magnitude.
	/// </summary>
	internal virtual void StartInGame (int worldNUm, int LevelNum) {
		_Anim.SetTrigger ("Ruya_Intro");
		_Shake.PlayShake ();
	}

	internal void SetSnow (bool setSnow) {
		_SnowAnim.SetBool ("ShowSnow", setSnow);
	}

	internal virtual void Lost () {
		_Anim.SetTrigger ("ExitLost");
	}

	internal virtual void Won () {
		_Anim.SetTrigger ("ExitWon");
	}

	internal void ToMenu () {
		_Anim.SetTrigger ("ExitToMenu");
	}

}
