/*
 * Opens the URL set in the inspector whenever urlLinkOrWeb is called.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour
{
    public string URL;
    public void urlLinkOrWeb()
    {
        Application.OpenURL(URL);
    }
}
