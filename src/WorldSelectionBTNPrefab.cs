/*
 * Drives one world or level selection button. MStart binds the label, sprite and dream callback,
 * and LevelOpen then resets the petals, lock, frame alpha and ring for the button's current
 * progress in either World or level mode. In World mode, purchase state decides the unpurchased
 * overlay and the dream is hidden. In level mode, the star count picks a petal and ring colour and
 * the dream icon is shown. Later calls such as JustUnlocked, AfterLevelAcheived and
 * ActivateTempUnlocked override the lock and completed objects, and CheckLocked reads the lock
 * object back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldSelectionBTNPrefab : MonoBehaviour
{
	public Text _WorldText;
	public Animator _Anim;
	private Button _Button;
	[SerializeField]
	private Image worldImage;
	public bool setToOpen;
	[SerializeField]
	private GameObject _LevelCompleted;
	[SerializeField]
	private GameObject _Unlocked;
	[SerializeField]
	private GameObject _unPurchased;

	[SerializeField]
	private CanvasGroup frame;

	[SerializeField]
	private Transform dreamGameObject;

	[SerializeField]
	private Transform dreamRotation;

	[SerializeField]
	private Image dreamIcon;

	[SerializeField]
	private Button dreamButton;

	private Action<Button, LevelDream> _dreamToWatch;

	[SerializeField]
	private Image ring;

	public PlaySoundChild _SFX;


	[SerializeField]
	private GameObject[] completedPetals;

	[SerializeField]
	private GameObject completedPetalsDefault;

	private LevelDream _dream;

	public GameObject _Lock;
	public GameObject smallLockIcon;

	/// <summary>
	/// Must run before DreamButtonPressed or HideWorldButtons, which use _dreamToWatch and _Button.
	/// Each call adds another listener, so a second call would fire the callback twice per press.
	/// </summary>
	internal void MStart(Button button, string numeral, Sprite img, int worldNum, Action<Button, LevelDream> dreamToWatch)
	{


		_WorldText.text = numeral;
		_Button = button;
		worldImage.sprite = img;
		_Anim.SetInteger("worldNum", worldNum);
		_Anim.SetInteger("buttonMode", 0);
		_dreamToWatch = dreamToWatch;
		dreamButton.onClick.AddListener(DreamButtonPressed);
	}

	/// <summary>
	/// The button is disabled before the callback runs, so a repeat press cannot fire it again. The
	/// callback gets the button and the dream from the last LevelOpen, which may be null.
	/// </summary>
	void DreamButtonPressed()
	{
		dreamButton.interactable = false;
		_dreamToWatch(dreamButton,_dream);
	}

	/// <summary>
	/// Every call first hides all petals, including the default one, so only the petal chosen below
	/// stays visible.
	/// </summary>
	internal void LevelOpen(bool purchased = false, bool complete = false, bool unlocked = false, WorldManager.WorldBtnMode mode = WorldManager.WorldBtnMode.World, LevelDream dream = null, int numberOfStars = 0, bool threeStarWorld = false)
	{
		for (int i = 0; i < completedPetals.Length; i++)
		{
			completedPetals[i].SetActive(false);
		}

		completedPetalsDefault.SetActive(false);

		if (!unlocked)
		{
			frame.alpha = 0.4f;
		}
		else
		{
			frame.alpha = 1f;
		}

		_Anim.SetBool("purchased", purchased);
		_Anim.SetBool("unlocked", unlocked);
		_dream = dream;

		if(mode == WorldManager.WorldBtnMode.World)
		{
			_Anim.SetInteger("buttonMode",0);
			if(purchased)
			{
				HasPurchased();
			}
			else
			{
				_unPurchased.SetActive(true);
			}
		
				// The lock and unlocked markers show only for a purchased, incomplete world. A
				// complete or unpurchased world shows neither and gets full frame alpha even when
				// locked.
				if(!complete && purchased)
				{
					_Unlocked.SetActive(unlocked);
					_Lock.SetActive(!unlocked);

				}
				else
				{
					_Unlocked.SetActive(false);
					_Lock.SetActive(false);
					frame.alpha = 1f;
				}
			

			LineColour(Color.white, 0.2f);
			completedPetalsDefault.SetActive(true);
			// The ring tweens to levelRingColour over 0.5 s for a three-star world, otherwise to
			// white over 0.2 s.
			if(threeStarWorld)
			{
				LineColour(GameColours._GameColours.levelRingColour,0.5f);
			}
			else
			{
				LineColour(Color.white, 0.2f);
			}
			HideDream();
		}
		else
		{
			_Anim.SetInteger("buttonMode",1);
			_unPurchased.SetActive(false);
			_WorldText.gameObject.SetActive(unlocked);

			// Stars map to a petal index: 1 star gives 0, 2 gives 1, and 3 or more give 2. Zero or
			// fewer stars show the default petal instead, so completedPetals needs three entries
			// once a level reaches 3 stars.
			int petalIndex = Mathf.Clamp(numberOfStars-1, 0,2);
			if(numberOfStars <= 0)
			{
				completedPetalsDefault.SetActive(true);
			}
			else
			{
				completedPetals[petalIndex].SetActive(true);
			}
		
			if(numberOfStars >= 3)
			{
				LineColour(GameColours._GameColours.levelRingColour,0.5f);
			}
			else
			{
				LineColour(Color.white, 0.2f);
			}
			

			// In level mode the lock markers follow unlocked regardless of purchase state.
			if(!complete)
			{	
				_Unlocked.SetActive(unlocked);
				_Lock.SetActive(!unlocked);

			}
			else
			{
				_Unlocked.SetActive(false);
				_Lock.SetActive(false);
			}
			
			ShowDream(dream,complete);
		}

		_LevelCompleted.SetActive(complete);
	}

    private void LineColour(Color col, float time)
    {
		LeanTween.color(ring.GetComponent<RectTransform>(), col, time);
    }

    private void ShowDream(LevelDream dream, bool complete)
    {
		if(dream == null)
		{
			return;
		}

		// The dream can only be pressed once its level is complete.
		dreamButton.interactable = complete;

		// The holder turns by the negative dream angle, while the icon's world rotation is reset
		// to zero so it stays upright.
		dreamRotation.eulerAngles = new Vector3(0,0,-dream.angle);
		dreamIcon.sprite = dream.dreamButtonIcon;
		dreamIcon.transform.eulerAngles = new Vector3(0,0,0f);
		dreamGameObject.gameObject.SetActive(true);
	}

	private void HideDream()
	{
		dreamGameObject.gameObject.SetActive(false);
		dreamButton.interactable = false;
	}

	private void HideWorldButtons()
	{
		// Buttons flagged setToOpen are left visible and pressable.
		if(!setToOpen)
		{
			_Anim.SetTrigger("HideButton");
			_Button.interactable = false;
		}
	}

	private void ShowWorldButtons()
	{
		_Anim.SetTrigger("Normal");
		_Button.interactable = true;
	}

	internal void ShowLevel()
	{
		_Anim.SetTrigger("ShowLevel");
	}

	internal void ShowWorld()
	{
		_Anim.SetTrigger("ShowWorld");
	}

	internal void HasPurchased()
	{
		worldImage.material = null;
		_unPurchased.SetActive(false);

	}

	internal void JustCompleted()
	{
		_Anim.SetTrigger("JustCompleted");
		_SFX.PlayClip(31);
	}

    internal void JustUnlocked()
    {
        // The lock is shown before the unlock animation is triggered, so the animation starts from
        // the locked look.
        _Lock.SetActive(true);
		_Anim.SetTrigger("JustUnlocked");
		_SFX.PlayClip(32);
	}

    public void TurnOffLockedState()
    {
        _Lock.SetActive(false);
    }

    public void ActivateTempUnlocked(bool unlocked)
    {

		if(!unlocked)
		{
			_WorldText.enabled = false;
			_Unlocked.SetActive(false);
			_Lock.SetActive(true);
		}
		else
		{
			_WorldText.enabled = true;
			_Unlocked.SetActive(true);
			_Lock.SetActive(false);
		}

    }

    /// <summary>
    /// When achieved is true, the small lock icon and the completed marker show and the main lock
    /// hides; when false, the reverse.
    /// </summary>
    internal void AfterLevelAcheived(bool achieved)
    {
		if(!achieved)
		{
			smallLockIcon.gameObject.SetActive(false);
	
			_Lock.SetActive(true);
			_LevelCompleted.SetActive(false);
		}
		else
		{
			smallLockIcon.gameObject.SetActive(true);
			_Lock.SetActive(false);
			_LevelCompleted.SetActive(true);
		}



	}

	/// <summary>
	/// Locked state is read from the lock object itself, so it reflects whichever method last
	/// toggled _Lock.
	/// </summary>
	public bool CheckLocked()
	{
		return _Lock.activeSelf;
	}
}
