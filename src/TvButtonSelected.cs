/*
 * Chooses which child receives EventSystem selection each time this object is enabled, while
 * SDKTest.IsAndroidTV() holds. It first defocuses every active TvButtonFocus beneath it. It then
 * selects one of three things: the first one not listed in avoidForAlwaysFirst, the popup's chosen
 * first item, or the selection remembered from the last disable. Disabling stores the current
 * selection for that restore; for a popup, it instead returns selection to whatever was selected
 * before the popup opened. All selections are applied after an Invoke delay, a one-frame wait, or
 * both.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class TvButtonSelected : MonoBehaviour
{
    [SerializeField] private bool alwaysFirst;
    [SerializeField] private List<GameObject> avoidForAlwaysFirst;
    [SerializeField] private GameObject firstSelected;
    [SerializeField] private GameObject lastSelected;

    [Header("For Popup")]
    [SerializeField] private bool IsPopup;
    [SerializeField] private GameObject firstSelectedInPopup;
    [SerializeField] private GameObject lastSelectedBeforPopup;

    [Header("All Focus")]
    [SerializeField] private List<TvButtonFocus> allFocusObj;

    private void OnEnable()
    {
        if (SDKTest.IsAndroidTV())
        {
            allFocusObj.Clear();
            // Only active objects are collected, this one included, so hidden buttons are neither
            // defocused nor auto-selected.
            allFocusObj = transform.GetComponentsInChildren<TvButtonFocus>(false).ToList<TvButtonFocus>();
            foreach (TvButtonFocus item in allFocusObj)
            {
                item.DeFocus();
            }

            if (alwaysFirst)
            {
                Invoke("AutoSelect", 0.3f);
                return;
            }

            if (IsPopup)
            {
                // Captured before the popup selects anything, so that OnDisable can hand selection
                // back to it.
                lastSelectedBeforPopup = EventSystem.current.currentSelectedGameObject;
                if (firstSelectedInPopup != null)
                {
                    StartCoroutine(FocusDelayed(firstSelectedInPopup));
                    return;
                }
                Invoke("AutoSelect", 0.3f);
                return;
            }

            Invoke(nameof(RestoreSelection), 0.3f);
        }
    }

    void RestoreSelection()
    {
        // A destroyed object fails the null check. One no longer beneath this object fails
        // ExistsInMainParent and falls through to firstSelected.
        if (lastSelected != null && ExistsInMainParent(gameObject, lastSelected))
        {
            StartCoroutine(FocusDelayed(lastSelected));
            return;
        }

        if (firstSelected != null)
        {
            if (transform.gameObject.activeInHierarchy)
            {
                StartCoroutine(FocusDelayed(firstSelected));
            }
        }
        else
        {
            Invoke("AutoSelect", 0.3f);
        }
    }

    private void OnDisable()
    {
        if (SDKTest.IsAndroidTV())
        {
            if (IsPopup && lastSelectedBeforPopup != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(lastSelectedBeforPopup);
                return;
            }

            // alwaysFirst panels and popups never read lastSelected, so nothing is stored for
            // them.
            if (!IsPopup && !alwaysFirst && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
            {
                lastSelected = EventSystem.current.currentSelectedGameObject;
            }
        }
    }

    /// <summary>
    /// Tests each direct child of mainParent, and IsChildOf also matches a child itself. So a
    /// target at any depth below mainParent matches, but mainParent alone does not.
    /// </summary>
    bool ExistsInMainParent(GameObject mainParent, GameObject target)
    {
        foreach (Transform item in mainParent.transform)
        {
            if (target.transform.IsChildOf(item))
            {
                return true;
            }
        }
        return false;
    }

    void AutoSelect()
    {
        allFocusObj.Clear();
        allFocusObj = transform.GetComponentsInChildren<TvButtonFocus>(false).ToList<TvButtonFocus>();
        foreach (TvButtonFocus item in allFocusObj)
        {
            GameObject target = item.gameObject;
            // The first active TvButtonFocus in hierarchy order that is not excluded wins. If
            // every one is excluded, nothing gets selected.
            if (!avoidForAlwaysFirst.Contains(target))
            {
                StartCoroutine(FocusDelayed(target));
                return;
            }
        }
    }

    private static IEnumerator FocusDelayed(GameObject target)
    {
        yield return null;

        // SetSelectedGameObject does nothing when the object is already selected. Clearing first
        // makes the target receive a fresh select event.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(target);
    }
}
