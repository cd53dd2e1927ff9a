/*
 * Collects and starts the Launcher on each SeedThrow-tagged child of launcherParent, and hands out
 * an idle one on request. MStart must run before FindAvailableLauncher.
 */
using UnityEngine;

public class SeedThrowManager : MonoBehaviour
{
    Launcher[] Launchers;

    internal void MStart()
    {
        FindLaunchers();
    }


    public Transform launcherParent;

    void FindLaunchers()
    {
        int i = 0;
        // Sized to all children, then cut to the SeedThrow-tagged ones that fill it from index 0.
        Launchers = new Launcher[launcherParent.childCount];
        foreach (Transform child in launcherParent)
        {
            if (child.tag == "SeedThrow")
            {
                Launchers[i] = child.GetComponent<Launcher>();
                Launchers[i].MStart();
                i++;
            }
        }
        System.Array.Resize(ref Launchers, i);
    }

    /// <summary>
    /// Scans in child order and returns the first launcher whose isActive is false, or null when
    /// all are busy.
    /// </summary>
    internal Launcher FindAvailableLauncher()
    {
        for (int i = 0; i < Launchers.Length; i++)
        {
            if (!Launchers[i].isActive)
            {
                return Launchers[i];
            }
        }
        return null;
    }
}
