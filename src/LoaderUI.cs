/*
 * Switches three optional scene objects between a loading state, a finished state and fully
 * hidden; every method skips any object left unassigned.
 */
using UnityEngine;

[System.Serializable]
public class LoaderUI
{
    public GameObject parent;
    public GameObject loader;
    public GameObject complete;

    public void ShowLoader()
    {
        if (parent != null) parent.SetActive(true);
        if (loader != null) loader.SetActive(true);
        if (complete != null) complete.SetActive(false);
    }

    /// <summary>
    /// Leaves parent untouched, so it stays visible only if ShowLoader or SetParentActive turned it
    /// on.
    /// </summary>
    public void ShowComplete()
    {
        if (loader != null) loader.SetActive(false);
        if (complete != null) complete.SetActive(true);
    }

    public void SetParentActive(bool active)
    {
        if (parent != null) parent.SetActive(active);
    }

    public void Reset()
    {
        if (loader != null) loader.SetActive(false);
        if (complete != null) complete.SetActive(false);
        if (parent != null) parent.SetActive(false);
    }
}
