/*
 * Fills and shows a scrollable announcement list, opens one announcement in a popup and handles
 * backing out. Button_Announcement picks where the data comes from. When the open playlist carries
 * a reseller code, it fetches and decodes that reseller's configuration through
 * ValidateLoginWithCode; otherwise it uses the announcements ScreenManager already holds.
 * CreateAnnounceObj reuses pooled list items, rebuilds the layout and shows the screen after a
 * short delay, with the loader up until then. Button_Back, also fired by Escape on Android TV,
 * closes the popup first and only on a later press returns to the screen saved when the list was
 * opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class AnnouncementManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so a later instance replaces an earlier one.
    /// </summary>
    public static AnnouncementManager Instance { get; private set; } // Singleton instance

    private ScreenManager screenManager;

    [Header("Re-Brand Component")]
    [SerializeField] Image announcementScreenBG;

    [Header("Announce Object Create")]
    [SerializeField] AnnounceObj announceObjPrefab;
    [SerializeField] ScrollRect announceScroll;
    [SerializeField] TMP_Text emptyText;
    [SerializeField] CanvasGroup announceObjCanvasGroup;
    /// <summary>
    /// Items are only ever added, never removed, so the pool grows to the longest list shown so
    /// far; entries past the current list are kept inactive.
    /// </summary>
    List<AnnounceObj> announceObjPool = new List<AnnounceObj>();

    [Header("Open Announce Panel")]
    [SerializeField] GameObject openAnnouncePanel;
    [SerializeField] Image announceImage;
    [SerializeField] TMP_Text titleText;
    [SerializeField] TMP_Text announceDateText;
    [SerializeField] TMP_Text shortDecText;
    /// <summary>
    /// Saved by Button_Announcement and restored by Button_Back.
    /// </summary>
    GameObject openPreviousScreen;    

    private void Awake()
    {
        // Set the singleton instance
        Instance = this;
    }

    private void Start()
    {
        screenManager = ScreenManager.Instance;
    }

    private void Update()
    {
        if (SDKTest.IsAndroidTV() && Input.GetKeyDown(KeyCode.Escape))
        {
            Button_Back();
        }
    }

    private void AnnounceToast(string message)
    {
        ToastMessage.ShowToast(message, 3);
    }

    #region ----------APP_ANNOUNCE----------

    public void Button_Announcement(GameObject previousScreen)
    {
        openPreviousScreen = previousScreen;

        if (screenManager.isReBrand)
        {
            announcementScreenBG.sprite = screenManager.reBrandSplash;
        }

        // The loader stays visible until ShowScreen runs, either after the list is built or
        // directly when the reseller fetch gives nothing.
        ScreenLoader.IsActive(true);

        // If Code exist that mean user login with Reseller_Code
        string resellerCode = ProfileManager.Instance.openPlaylist.reseller_code;
        if (!String.IsNullOrEmpty(resellerCode))
        {
            // On a null result or a missing announcement list the screen is still shown, with the
            // list items left as the last build set them.
            ValidateLoginWithCode(resellerCode, (result) =>
            {
                if (result != null && result.app_announce != null)
                {
                    CreateAnnounceObj(result.app_announce);
                }
                else
                {
                    ShowScreen();
                }
            });//IF END
        }
        else
        {
            CreateAnnounceObj(screenManager.endPointData.app_announce);
        }
    }

    /// <summary>
    /// allAnnounceData must not be null, since Count is read first. With 5 pooled items and 3
    /// announcements, items 0–2 are filled and activated and items 3–4 are hidden; with 2 pooled
    /// and 4 announcements, two new items are instantiated under the scroll content.
    /// </summary>
    private void CreateAnnounceObj(List<AnnounceDataClass> allAnnounceData)
    {
        // Display/Hide empty text
        emptyText.text = (allAnnounceData.Count == 0) ? "No Announcement" : "";

        // Create or update announce objects
        for (int i = 0; i < allAnnounceData.Count; i++)
        {
            AnnounceObj announceObj;

            if (i >= announceObjPool.Count)
            {
                // Instantiate a new object and add to pool
                announceObj = Instantiate(announceObjPrefab, announceScroll.content);
                announceObjPool.Add(announceObj);
            }

            // Reads back from the pool in both branches, so a new item and a reused one take the
            // same path.
            announceObj = announceObjPool[i];
            announceObj.gameObject.SetActive(true);
            announceObj.SetData(allAnnounceData[i]);
        }

        // Deactivate unused objects
        for (int i = allAnnounceData.Count; i < announceObjPool.Count; i++)
        {
            announceObjPool[i].gameObject.SetActive(false);            
        }

        // Forces an immediate layout rebuild so the content size matches the new item count before
        // the screen appears.
        screenManager.SetContent_ForceRebuild(announceScroll.content); // scrollContent need to lef to set it on top. Other issue arise

        // Unity's Invoke runs ShowScreen 0.3 seconds later by method name, and nameof keeps that
        // name in step with a rename.
        Invoke(nameof(ShowScreen), 0.3f);
    }

    void ShowScreen()
    {
        ScreenLoader.IsActive(false);
        screenManager.SetActiveScreen(screenManager.announcementScreen);
    }

    # endregion

    #region DEFAULT_FUNCTIONS

    private void ValidateLoginWithCode(string code, Action<CodeDataParse> callback)
    {
        // The code is appended directly to the configured endpoint string, with no separator
        // added.
        string apiUrl = screenManager.endPointData.endpoint.app_api_endpoint + code;
        Debug.Log("ApiCall: " + apiUrl);
        SDKTest.SendApiRequest(apiUrl, SDKTest.RequestType.GET, null ,null, null, (string response) =>
        {
            // Checked on the raw response before any decoding; a match shows a localized toast and
            // reports null.
            if (response.Contains("App not found")) // Check for specific error message
            {
                Debug.LogError("CodeValidation_GetError: " + response);
                AnnounceToast(SettingManager.GetLocalized("Code_Not_Valid"));
                callback?.Invoke(null);
                return;
            }

            string decryptedResponse = response;
            CodeDataParse jsonResponse = null;
            try
            {
                // The response goes through SDKTest.DecodeToken four times in a row, each pass
                // feeding the next, and only the final result is parsed as JSON.
                for (int i = 0; i < 4; i++)
                {
                    decryptedResponse = SDKTest.DecodeToken(decryptedResponse);
                }

                jsonResponse = JsonUtility.FromJson<CodeDataParse>(decryptedResponse);
            }
            catch (Exception ex)
            {
                // Malformed text counts as a failure: the callback gets null.
                Debug.LogError("LogingWithCode: " + ex.Message);
            }

            // Reached after success or after a caught exception; in the latter case jsonResponse
            // is still null.
            callback?.Invoke(jsonResponse);
        }, 
        (string error) =>
        {
            Debug.LogError("LogingWithCode: " + error);
            // Request failures also report null, so the caller handles every failure with one null
            // check.
            callback?.Invoke(null);
        }, true);
    }
    #endregion

    #region BUTTON_FUNCTIONS

    public void Button_OpenAnnouncePanel(Sprite image, AnnounceDataClass announceData)
    {
        // Blocks clicks on the list behind the popup until Button_Back restores them.
        announceObjCanvasGroup.interactable = false;
        openAnnouncePanel.SetActive(true);
        // The popup's first child starts at zero scale and grows to full size over 0.25 seconds
        // with the overshooting OutBack ease.
        openAnnouncePanel.transform.GetChild(0).transform.localScale = Vector3.zero;
        openAnnouncePanel.transform.GetChild(0).transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBack);
        announceImage.sprite = image;
        titleText.text = announceData.title;
        announceDateText.text = announceData.created_at;
        shortDecText.text = announceData.short_description;
    }

    public void Button_Back()
    {
        // Does nothing unless the announcement screen is showing.
        if (screenManager.announcementScreen.activeInHierarchy)
        {
            // The popup is closed first; the previous screen comes back only on a later press with
            // no popup open.
            if (openAnnouncePanel.activeInHierarchy)
            {
                openAnnouncePanel.SetActive(false);
                announceObjCanvasGroup.interactable = true;
                return;
            }
            screenManager.SetActiveScreen(openPreviousScreen);
        }
    }

    #endregion
}
