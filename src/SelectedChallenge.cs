/*
 * Fills the text fields of a selected challenge: one cost per entry, the reward and a "Day N"
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedChallenge : MonoBehaviour {
    public Text[] challengeCost;
    public Text challengeReward;
    public Text DayNum; 

    public void SetChallenge(int dayNum, int reward1, int[] costs){
        // costs must be no longer than challengeCost; any extra labels keep their old text.
        for (int i = 0; i < costs.Length; i++)
        {
            challengeCost[i].text = costs[i].ToString();
        }
        DayNum.text = "Day " + dayNum.ToString();
        challengeReward.text = reward1.ToString();
    }
}
