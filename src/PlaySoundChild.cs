/*
 * Plays or stops a sound through the SoundController singleton when the chosen trigger fires. The
 * triggers are creation, re-enabling, and pointer or mouse down, up or enter, covered by both
 * EventSystem handlers and collider mouse callbacks. SoundType decides which controller call is
 * made, and whether it uses ClipID or SoundClip with its volume, pitch, loop and fade settings.
 * IsWorking is true only while a controller call runs, and trigger callbacks ignore input during
 * that time. SingleUse sets enabled to false after a play that reached the controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlaySoundChild : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler{
	

	public enum _Trigger{None, MouseDown, MouseUp, MouseOver, OnEnable, Created};
	public _Trigger Trigger;
	public enum _Type{SFX, Music, Ambience, CustomSFX, CustomMusic};
	public _Type SoundType;

	public int ClipID;

	public bool SingleUse = true;
	public bool SetToRemember = true;
	private bool HasBeenCreated = false;

	public AudioClip SoundClip;
	[Range(0.0f,1.0f)]
	public float Volume = 0.5f;
	[Range(0.1f,3.0f)]
	public float Pitch = 1.0f;

	public bool Loop = false;

	public float FadeTime = 0.5f;
	public float ReturnFadeTime = 0.5f;

	private bool IsWorking = false;

	void Start () {
		if (Trigger != _Trigger.Created)
			return;

		PlaySound ();
	}
	void OnEnable() {
		// OnEnable runs before Start, so the first call happens when the object comes into being.
		if (Trigger != _Trigger.OnEnable || IsWorking)
			return;

		// The first enable only records creation, so sound plays from the second enable onward.
		if(HasBeenCreated)
			PlaySound();
	
		HasBeenCreated = true;
	}



	public void OnPointerDown (PointerEventData eventData) {
		if (Trigger != _Trigger.MouseDown || IsWorking)
			return;
		
		PlaySound ();
	}

	public void OnPointerUp (PointerEventData eventData) {
		if (Trigger != _Trigger.MouseUp || IsWorking)
			return;

		PlaySound ();
	}

	void OnMouseDown () {
		if (Trigger != _Trigger.MouseDown || IsWorking)
			return;

		PlaySound ();
	}

	void OnMouseUp () {
		if (Trigger != _Trigger.MouseUp || IsWorking)
			return;

		PlaySound ();
	}
	public void OnPointerEnter(PointerEventData eventData) {
		if (Trigger != _Trigger.MouseOver || IsWorking)
			return;

		PlaySound ();
	}
	void OnMouseEnter () {
		if (Trigger != _Trigger.MouseOver || IsWorking)
			return;

		PlaySound ();
	}

	/// <summary>
	/// An _ID of -1 means the stored ClipID is used. Any other ID replaces ClipID for this one call
	/// and is then restored. For example, with ClipID 4, PlayClip(7) plays 7 and leaves ClipID at
	/// 4.
	/// </summary>
	public void PlayClip(int _ID = -1) {
		int oldID = ClipID;
		if (_ID != -1) {
			ClipID = _ID;
			PlaySound ();
			ClipID = oldID;
		} else {
			PlaySound ();
		}
	}

	/// <summary>
	/// Works like PlayClip, but passes the purchased flag, which only the Ambience branch of
	/// PlaySound forwards.
	/// </summary>
	public void PlayAMBClip(int _ID = -1, bool purchased = true) {
		int oldID = ClipID;
		if (_ID != -1) {
			ClipID = _ID;
			PlaySound (purchased);
			ClipID = oldID;
		} else {
			PlaySound (purchased);
		}
	}

	/// <summary>
	/// These assignments stay in place after the call, so later triggers on this component also
	/// play this clip and type.
	/// </summary>
	public void PlayCustomSoundClip(AudioClip clip, _Type type, bool loop = true) {
		SoundType = type;
		SoundClip = clip;
		Loop = loop;
		PlaySound();
	}

	public void StopClip(int _ID = -1) {
		int oldID = ClipID;
		if (_ID != -1) {
			ClipID = _ID;
			StopSound ();
			ClipID = oldID;
		} else {
			StopSound ();
		}
	}


	/// <summary>
	/// The CustomSFX and CustomMusic types match no branch here, so stopping them calls nothing.
	/// </summary>
	public void StopSound() {
		IsWorking = true;
		if (SoundType == _Type.Music) {
			SoundController.Instance.StopSound (true, ClipID);
		} else if (SoundType == _Type.SFX) {
			SoundController.Instance.StopSound (false, ClipID);
		} else if (SoundType == _Type.Ambience) {
			SoundController.Instance.StopAmbientSound(ClipID);
		}
		IsWorking = false;
	}

	void onExit() {
		if (SoundType == _Type.Music) {
			SoundController.Instance.StopSound (true, ClipID);
		}
	}

	/// <summary>
	/// If there is no controller instance, no state changes and SingleUse is not applied, so a
	/// later trigger can still play.
	/// </summary>
	void PlaySound(bool purchasedd = true) {
		if (SoundController.Instance != null) {

			IsWorking = true;
			if (SoundType == _Type.Music) {
				SoundController.Instance.PlayNewSound (true, ClipID, false, SetToRemember);
			} else if (SoundType == _Type.SFX) {
				// SFX always passes true in the last argument, whatever SetToRemember holds.
				SoundController.Instance.PlayNewSound (false, ClipID, false, true);
			} else if (SoundType == _Type.CustomMusic) {
				SoundController.Instance.PlayCustomSound(true, SoundClip, Volume, Pitch, Loop, FadeTime, ReturnFadeTime);
			} else if (SoundType == _Type.CustomSFX) {
				// Custom SFX passes only volume and pitch. The Loop and fade settings are used
				// only by CustomMusic.
				SoundController.Instance.PlayCustomSound(false, SoundClip, Volume, Pitch);
			} else if (SoundType == _Type.Ambience) {
				SoundController.Instance.PlayNewAmbienceSound (ClipID, false, SetToRemember, purchasedd);
			}


			IsWorking = false;
			if (SingleUse)
				enabled = false;
		} else {
			Debug.Log ("SoundController has no instance set. Sound played too early.");
		}

	}
}
