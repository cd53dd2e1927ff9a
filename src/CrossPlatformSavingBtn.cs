using System.Collections.Generic;
using UnityEngine;

public class CrossPlatformSavingBtn : MonoBehaviour
{

    public GameObject tickImage;
    public GameObject crossImage;
    
    private void Start()
    {
        // Shows the tick at once if data has already loaded. Otherwise it waits for the load
        // callback.
        if (SaveOnlineDataControl.HasLoadedUserData)
        {
            SetButtons();
        }
        else
        {
            SaveOnlineDataControl.AddAfterLoad(Loaded);
        }
    }

    void Loaded(AfterLoadResult result, Dictionary<string, int[]> ranking)
    {
        // Only Success sets the buttons and unsubscribes. Other results keep the callback, so a
        // later complete load still updates them.
        if (result == AfterLoadResult.Success)
        {
            SetButtons();
            SaveOnlineDataControl.RemoveAfterLoad(Loaded);
        }
    }


    void SetButtons()
    {
        tickImage.SetActive(true);
        crossImage.SetActive(false);
    }

}
