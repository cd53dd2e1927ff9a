/*
 * Keeps a list of screen names used as a stack. GameGUI pushes "InGameMenu" when the menu opens
 * and pops it when the menu closes. The last instance to run Awake becomes the static _crumbs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameBreadCrumbs : MonoBehaviour {

    public GameGUI _GameGUI;
    public Game _Game;

    List<string> breadcrumbs = new List<string>();
    
    public static GameBreadCrumbs _crumbs = null;

    public static bool BreadCrumbOveride;

    void Awake()
    {
        _crumbs = this;
    }

    void Start ()
    {
    }

    public void AddCrumb (string crumb)
    {
        breadcrumbs.Add(crumb);
    }

    /// <summary>
    /// Does nothing on an empty list.
    /// </summary>
    public void RemoveLastCrumb()
    {
        if(breadcrumbs.Count > 0)
        {
            breadcrumbs.RemoveAt(breadcrumbs.Count - 1);
        }
    }

    

}
