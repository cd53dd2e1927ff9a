using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short error message on screen (purchase, sign-in, loading and saving failures) and
/// hides it again after showTime seconds. The message goes to the log too.
/// </summary>
public class ErrorMessageInstance : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Before any instance has woken, or after it is destroyed, messages only go to
    /// the log.
    /// </summary>
    static ErrorMessageInstance instance;

    [SerializeField] Text messageText;
    [SerializeField] float showTime = 3f;

    private void Awake()
    {
        instance = this;
        messageText.gameObject.SetActive(false);
    }

    internal static void ShowErrorMessage(string message)
    {
        Debug.Log("Error message: " + message);
        if (instance != null)
        {
            instance.Show(message);
        }
    }

    void Show(string message)
    {
        messageText.text = message;
        messageText.gameObject.SetActive(true);
        // A newer message restarts the time it stays up.
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }

    void Hide()
    {
        messageText.gameObject.SetActive(false);
    }
}
