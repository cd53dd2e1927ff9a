using UnityEngine;

/// <summary>
/// The map's back button. Its mode says where it leads: in world mode (the purchase prompt) back
/// to the worlds through the first action, in level mode from the levels to the worlds through the
/// second. Hidden it does nothing.
/// </summary>
public class WorldBackButton : BaseBTN
{
    private bool shown;

    /// <summary>
    /// The map opens on the worlds, where the button is hidden until a prompt or the levels show.
    /// </summary>
    void Start()
    {
        Interactable(shown);
    }

    internal WorldManager.WorldBtnMode Mode
    {
        get { return mode; }
    }

    /// <summary>
    /// With animate false the button is only made sure to show, without its show animation again.
    /// </summary>
    internal void ShowButton(WorldManager.WorldBtnMode newMode, bool animate = true)
    {
        mode = newMode;
        if (animate || !shown)
        {
            ShowButton();
        }
        shown = true;
        Interactable(true);
    }

    internal void HideButton(WorldManager.WorldBtnMode newMode)
    {
        mode = newMode;
        shown = false;
        Interactable(false);
        HideButton();
    }

    /// <summary>
    /// A hidden button stays unclickable.
    /// </summary>
    internal void Interactable(bool interactable)
    {
        _btn.interactable = interactable && shown;
    }

    /// <summary>
    /// The purchase did not go through: the way back from the purchase prompt shows again.
    /// </summary>
    internal void PurchasedFailed()
    {
        ShowButton(WorldManager.WorldBtnMode.World);
    }
}
