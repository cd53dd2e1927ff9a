/*
 * Shows a quote tied to a level or to an ID. It fades a set of canvas groups out, sets the text,
 * triggers the quote animation, waits, and fades the groups back in. CheckDoQuote is a coroutine
 * that the caller runs. The two FindQuote overloads search _Quotes apart from each other, and each
 * entry's playFromID decides which lookup can return it.
 */
using UnityEngine;
using System.Collections;

public class QuoteManager : MonoBehaviour {
	public float beforeQuotePause;
	public float waitingTime;
	public Quotes[] _Quotes;
	public Animator _Anim;
	public UnityEngine.UI.Text quoteTxt;
	public bool debugShowQuotes;
	[System.Serializable]
	public class Quotes {
		
		public int levelNum;
		public int worldNum;
		public bool playFromID;
		public string ID;
		[TextArea(2,10)]public string quote;
	}
	public CanvasGroup[] hideCanvasGroups;
	public float HideCanvasTime;
	/// <summary>
	/// Returns the first entry that matches both world and level, or null if none does.
	/// </summary>
	Quotes FindQuote(int levelNum, int worldNum) {
		for (int i = 0; i < _Quotes.Length; i++) {
			if(_Quotes[i].playFromID == false)
			if (_Quotes [i].worldNum == worldNum && _Quotes [i].levelNum == levelNum) {
				return _Quotes [i];
			}
		}
		return null;
	}
	Quotes FindQuote(string id) {
		for (int i = 0; i < _Quotes.Length; i++) {
			if(_Quotes[i].playFromID == true)
				if (_Quotes [i].ID == id) {
					return _Quotes [i];
				}
		}
		return null;
	}
	/// <summary>
	/// The string "null" is the signal to look up by level and world. Only that path waits
	/// beforeQuotePause first. The lookup and the fade-out run only while debugShowQuotes is true.
	/// Otherwise quote stays null and nothing is shown.
	/// </summary>
	internal IEnumerator CheckDoQuote (int levelNum = -1, int worldNum = -1, string id = "null") {
		Quotes quote = null;
		if (debugShowQuotes) {
			if (id == "null") {
				yield return new WaitForSeconds (beforeQuotePause);
				quote = FindQuote (levelNum, worldNum);
			}else {
				quote = FindQuote (id);
			}
			if (quote != null) {
				// Tweens every listed group's alpha from 1 to 0 over HideCanvasTime. The matching
				// wait lets the fade finish before the text appears.
				LeanTween.value (gameObject, 1, 0, HideCanvasTime).setEase (LeanTweenType.easeOutQuad).setOnUpdate (delegate(float val) {
					for (int i = 0; i < hideCanvasGroups.Length; i++) {
						hideCanvasGroups [i].alpha = val;
					}
				});
				yield return new WaitForSeconds (HideCanvasTime);
			}
		}
		if (quote != null) {
			quoteTxt.text = quote.quote;

			_Anim.SetTrigger ("PlayQuote");

			yield return new WaitForSeconds (waitingTime);

			// The same tween in reverse brings the hidden groups back to full alpha once the quote
			// time has passed.
			LeanTween.value (gameObject, 0, 1, HideCanvasTime).setEase (LeanTweenType.easeOutQuad).setOnUpdate (delegate(float val) {
				for (int i = 0; i < hideCanvasGroups.Length; i++) {
					hideCanvasGroups [i].alpha = val;
				}
			});

			yield return new WaitForSeconds (HideCanvasTime);
		}
		yield return null;
	}
	
}
