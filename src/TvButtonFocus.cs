/*
 * Shows the selection state of one button while SDKTest.IsAndroidTV() holds, driven by EventSystem
 * select and deselect events and by disabling. With a focusImage assigned, focus is shown by
 * enabling that image and its first child's Image. Without one, the listed targets are recoloured
 * from one of four theme materials. FocusColorTarget pairs an optional Image and text with the
 * theme to apply.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TvButtonFocus : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// When set, the colour lists are used only for the white text on detail buttons; when null,
    /// they drive all focus feedback.
    /// </summary>
    [SerializeField] private Image focusImage;

    [Header("Materials")]
    [SerializeField] private Material theme0;
    [SerializeField] private Material theme1;
    [SerializeField] private Material theme2;
    [SerializeField] private Material theme3;

    [Header("On Select")]
    [SerializeField] private List<FocusColorTarget> onSelectTargets = new List<FocusColorTarget>();

    [Header("On Deselect")]
    [SerializeField] private List<FocusColorTarget> onDeselectTargets = new List<FocusColorTarget>();

    [Header("Special-Case for DetailContentBtn")]
    [SerializeField] private bool   IsDetailContentBtn;

    public void OnDeselect(BaseEventData eventData)
    {
        if (SDKTest.IsAndroidTV()) DeFocus();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (SDKTest.IsAndroidTV()) Focus();
    }

    /// <summary>
    /// Focus and DeFocus are public and skip the platform check. TvFocusManager calls Focus every
    /// frame on the selected object, so repeated calls must leave the same result.
    /// </summary>
    public void Focus()
    {
        if (focusImage != null)
        {
            focusImage.enabled = true;

            if (IsDetailContentBtn)
            {
                foreach (FocusColorTarget item in onSelectTargets)
                {
                    if (item.tmpText != null) item.tmpText.color = new Color32(255, 255, 255, 255);
                }
            }

            // Only the first child is checked; a missing child, or one without an Image, is
            // skipped.
            if (focusImage.transform.childCount > 0 && focusImage.transform.GetChild(0).TryGetComponent<Image>(out Image image))
            {
                image.enabled = true;
            }
        }
        else
        {
            ApplyColors(onSelectTargets);
        }
    }

    public void DeFocus()
    {
        if (focusImage != null)
        {
            focusImage.enabled = false;

            if (IsDetailContentBtn)
            {
                EnhancedScroller thisScroller = GetComponentInParent<EnhancedScroller>();
                if (thisScroller != null)
                {
                    thisScroller.RefreshActiveCellViews();
                }
            }

            if (focusImage.transform.childCount > 0 && focusImage.transform.GetChild(0).TryGetComponent<Image>(out Image image))
            {
                image.enabled = false;
            }
        }
        else
        {
            ApplyColors(onDeselectTargets);
        }
    }

    void ApplyColors(List<FocusColorTarget> list)
    {
        foreach (FocusColorTarget item in list)
        {
            if (item.image != null)
            {
                // A theme with no material assigns null, and an Image with no material then draws
                // with its default material.
                item.image.material = GetMaterial(item.targetTheme);
            }
            if (item.tmpText != null && GetMaterial(item.targetTheme) != null)
            {
                // The text takes the base colour of the theme's material; with none it keeps its
                // colour.
                item.tmpText.color = GetMaterial(item.targetTheme).color;
            }
        }
    }

    /// <summary>
    /// Any ThemeTarget value other than theme0 to theme3 yields null.
    /// </summary>
    private Material GetMaterial(ThemeTarget theme)
    {
        Material mat = null;
        switch (theme)
        {
            case ThemeTarget.theme0:
                mat = theme0;
                break;

            case ThemeTarget.theme1:
                mat = theme1;
                break;

            case ThemeTarget.theme2:
                mat = theme2;
                break;

            case ThemeTarget.theme3:
                mat = theme3;
                break;
        }
        return mat;
    }

    /// <summary>
    /// Clearing focus on disable means no highlight is still showing when the object is enabled
    /// again.
    /// </summary>
    private void OnDisable()
    {
        if (SDKTest.IsAndroidTV())
        {
            DeFocus();
        }
    }
}

[System.Serializable]
public class FocusColorTarget
{
    public Image image;
    public TMP_Text tmpText;
    public ThemeTarget targetTheme;
}
