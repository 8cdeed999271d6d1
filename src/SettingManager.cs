/*
 * Runs the settings screen of a media player. Button_Setting records which screen opened it,
 * pauses that screen's player, decides which setting tabs are visible and opens a first tab.
 * Button_BackFromSetting reverses this. Most Setting_* methods set the header text and call
 * OpenSetting with a fixed tab index, so allSettingButton and allSettingPanel have to stay paired
 * by index. Preferences are kept in PlayerPrefs behind static int properties. Account actions call
 * the login server through SDKTest.SendApiRequest and switch ScreenLoader on and off around each
 * request. The parental section stores a password and a locked-category list under a key built
 * from the open profile or playlist, and most parental methods recompute that key.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using DG.Tweening;

/// <summary>
/// Scene component that exposes itself through the static Instance, while its preference properties
/// and GetLocalized are static and can be used without an instance.
/// </summary>
public class SettingManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake without checking for an existing instance, so Instance returns whichever
    /// SettingManager awoke last.
    /// </summary>
    public static SettingManager Instance { get; private set; }
    /// <summary>
    /// These three are copied from the other singletons in Start. Any method that uses
    /// screenManager, dataFatch or profileManager must therefore not run before this component's
    /// Start.
    /// </summary>
    private ScreenManager screenManager;
    private DataFetchManager dataFatch;
    private ProfileManager profileManager;
    [Header("Other")]
    [SerializeField] private List<GameObject> allSettingButton, allSettingPanel;
    /// <summary>
    /// Snapshot of the open playlist, taken in Button_Setting. Setting_PlaylistInfo and
    /// Parental_Button_LoadCategory read it instead of the live value.
    /// </summary>
    private PlaylistDataClass playlistForSetting;

    [Header("Profile Info")]
    [SerializeField] private Image profileImage1;
    [SerializeField] private TMP_Text profileName1, profileName2;
    [SerializeField] private Image profileImage2;

    [Header("Account Info")]
    [SerializeField] private GameObject info;
    [Space] [SerializeField] private GameObject account;
    [SerializeField] private TMP_Text username, email;
    [Space] [SerializeField] private GameObject changePassword;
    [SerializeField] private TMP_InputField currentPassword, newPassword, confirmNewPassword;
    [Space] [SerializeField] private GameObject logoutPopup;
    [Space] [SerializeField] private GameObject deleteAccountPopup;
    [SerializeField] private TMP_InputField enterPassword;
    [Space] [SerializeField] private GameObject loginAccount;

    [Header("Playlist Info")]
    [SerializeField] private TMP_Text playlistNameText;
    [SerializeField] private TMP_Text UserNameText, accountStatusText, isTrialText, activeConnectionText,
                                    createdDateText, expiredDateText, maxConnectionText;
    [SerializeField] private GameObject dnsOffImage;

    [Header("Player Selection")]
    [SerializeField] private GameObject TsOnImage;
    [SerializeField] private GameObject M3u8OnImage;

    [Header("Time Format")]
    [SerializeField] private TMP_Text[] dateTexts;
    [SerializeField] private TMP_Text[] timeTexts;
    [SerializeField] private GameObject minHourOnImage;
    [SerializeField] private GameObject maxHourOnImage;

    [Header("Change Language")]
    [SerializeField] private GameObject[] languageOnImage;
    /// <summary>
    /// Indexed by LanguageId, the same index used for languageCodeForTime and languageOnImage, so
    /// the three collections must list languages in the same order.
    /// </summary>
    [SerializeField] private List<TextAsset> languageJsonFile;
    private AllTranslateData allTranslate;
    /// <summary>
    /// Culture codes passed to CultureInfo in SetTime and written in LoadLanguage logs. A
    /// LanguageId beyond its 19 entries would throw when indexing.
    /// </summary>
    private readonly List<string> languageCodeForTime = new List<string>{ "en", "fr", "es", "zh-CN", 
                                                            "ar", "pt", "de", "ro", "it", "nl", "tr", "pl", "hu",
                                                            "hi", "cs", "ta", "te", "kn", "ml"};
    /// <summary>
    /// Static, so it is shared by every instance and outlives scene reloads. Until LoadLanguage
    /// fills it, GetLocalized returns its placeholder for every key.
    /// </summary>
    private static Dictionary<string, string> localizedText;

    [Header("General Settings")]
    [SerializeField] private GameObject channelOnImage;
    [SerializeField] private GameObject seriesOnImage;
    [SerializeField] private GameObject movieOnImage;

    [Header("User Consent")]
    [SerializeField] private GameObject pConsentOffImage;

    [Header("HoneyGain Consent")]
    [SerializeField] private TMP_Text hgConsentText;
    [SerializeField] private GameObject hgConsentOffImage;

    [Header("Version Controller")]
    [SerializeField] TMP_Text[] versionTexts;
    /// <summary>
    /// Screen to return to. Button_BackFromSetting compares it with the dashboard screen to decide
    /// which player to resume.
    /// </summary>
    private GameObject settingFrom;
    /// <summary>
    /// Playlist whose details are currently shown in the Playlist Info panel. Setting it to null
    /// after a failed fetch makes the next visit fetch again.
    /// </summary>
    private PlaylistDataClass playlistInfo;

    [Header ("Parental")]
    /*Main Panel*/
    [SerializeField] private GameObject parentalControlPanel;
    /*Set New Password*/
    [Space (5f)]
    [SerializeField] private GameObject setYourParentPassword;
    /// <summary>
    /// Header of the set/enter password panel; SetupUI changes its text per ParentalMode.
    /// </summary>
    [SerializeField] TMP_Text headerText;
    /// <summary>
    /// Which of these three inputs are visible depends on the mode chosen in SetupUI.
    /// parentalPasswordInput is shared by the set, confirm and change flows.
    /// </summary>
    [SerializeField] private TMP_InputField oldPasswordInput, parentalPasswordInput, confirmParentalPasswordInput;
    /// <summary>
    /// Submit runs Parental_Button_Submit and Confirm runs Parental_Button_Confirm; SetupUI shows
    /// exactly one of them.
    /// </summary>
    [SerializeField] private GameObject submitButton, confirmButton;
    /*Main*/
    [Space (5f)]
    [SerializeField] private GameObject selectParentalPassAction;
    /*Category Panel*/
    [Space (5f)]
    [SerializeField] private GameObject loadCategoryPanel;
    /// <summary>
    /// Each of the three scrolls gets its category list through allCategoryForSetting in
    /// Parental_Button_LoadCategory, and its paired error note shows a message when that list is
    /// empty.
    /// </summary>
    [SerializeField] private ParentalCategoryScroll liveTVParentalCategoryScroll;
    [SerializeField] private TMP_Text liveTVParentalCategoryErrorNote;
    [SerializeField] private ParentalCategoryScroll moviesParentalCategoryScroll;
    [SerializeField] private TMP_Text moviesParentalCategoryErrorNote;
    [SerializeField] private ParentalCategoryScroll seriesParentalCategoryScroll;
    [SerializeField] private TMP_Text seriesParentalCategoryErrorNote;
    /*Parental Password*/
    [Space (5f)]
    [SerializeField] private GameObject parentalPasswordPopup;
    /// <summary>
    /// Input of the standalone password popup opened by OpenParentalPasswordPopup, separate from
    /// the inputs on the parental panel.
    /// </summary>
    [SerializeField] private TMP_InputField popupPasswordInput;
    /*Variables*/
    public enum ParentalMode { SetNewPassword, ConfirmPassword, ChangePassword }
    /// <summary>
    /// Copy of the locked categories taken when the parental panel opens. HasLockedCategoryChanged
    /// compares it with the stored list when the user leaves settings.
    /// </summary>
    private List<string> _initialLockedCategories;
    /// <summary>
    /// Set by SetupUI. Parental_Button_Submit reads it to choose between the set-new and
    /// change-password branches.
    /// </summary>
    private ParentalMode currentMode;
    /// <summary>
    /// Action supplied to OpenParentalPasswordPopup and invoked once the popup password is correct.
    /// It is not cleared afterwards.
    /// </summary>
    private System.Action _onSuccessCallback;

    /// <summary>
    /// Runs before any Start, so other components can read Instance from their own Start.
    /// </summary>
    private void Awake() => Instance = this;
    // Start is called before the first frame update
    private void Start()
    {
        // Cached here rather than in Awake so that the other managers have had their own Awake and
        // set their Instance first.
        screenManager = ScreenManager.Instance;
        dataFatch = DataFetchManager.Instance;
        profileManager = ProfileManager.Instance;
    }
    // Update is called once per frame
    private void Update()
    {
        // On Android TV the remote's back key arrives as Escape and is routed to the same handler
        // as the on-screen back button.
        if (SDKTest.IsAndroidTV() && Input.GetKeyDown(KeyCode.Escape))
        {
            CheckBackCall();
        }
    }
    private void FixedUpdate()
    {
        // Keeps the clock labels current. SetTime builds a new CultureInfo each time, so this runs
        // at the fixed physics rate.
        SetTime();
    }
    /// <summary>
    /// All messages from this class go through here with a 2 second duration.
    /// </summary>
    private void SettingToast(string message) => ToastMessage.ShowToast(message, 2f);

    /*Back From Setting*/
    public void Button_BackFromSetting()
    {
        // A settingFrom that is not the dashboard, including null if settings were never opened,
        // takes the detail-screen branch. Both branches pass 1, the opposite of the 0 passed in
        // Button_Setting.
        if (settingFrom == screenManager.deshBoardScreen)
        {
            DeshBoardManager.Instance.Pause_Play_BackPlayer(1);
            DeshBoardManager.Instance.RefreshScrollFroFav();
        }
        else
        {
            DetailManager.Instance.Pause_Play_LivePlayer(1);
        }
        // The origin screen is restored before the locked-category check, so DetailManager
        // refreshes while its screen is already active.
        screenManager.SetActiveScreen(settingFrom);
        // Returns false when the parental panel was never opened in this session, because the
        // snapshot is then null.
        if (HasLockedCategoryChanged())
        {
            DetailManager.Instance.AfterSetParentalCategoryFromSetting();
        }
    }
    /*Setting_Open_Root*/
    public void Button_Setting()
    {
        // Snapshot used by the tabs for the rest of this visit. Later changes to openPlaylist are
        // not picked up until settings are opened again.
        playlistForSetting = ProfileManager.Instance.openPlaylist;
        // The origin is decided by which screen is active in the hierarchy. Anything other than
        // the dashboard is treated as the detail screen.
        if (screenManager.deshBoardScreen.activeInHierarchy)
        {
            settingFrom = screenManager.deshBoardScreen;
            DeshBoardManager.Instance.Pause_Play_BackPlayer(0);
        }
        else
        {
            settingFrom = screenManager.detailScreen;
            DetailManager.Instance.Pause_Play_LivePlayer(0);
        }
        ProfileDataClass profileData = ProfileManager.Instance.openProfile;
        // The profile tab, index 11, is shown only for a profile with a non-empty _id.
        if (profileData != null && !string.IsNullOrEmpty(profileData._id)) /*Profile Setting*/
        {
            allSettingButton[11].SetActive(true);
            // The image stays hidden until the asynchronous fetch delivers a sprite. If no sprite
            // arrives it stays hidden rather than showing the previous profile's picture.
            profileImage1.enabled = false;
            ImageCacheManager.GetImage(profileData.profile_image, (sprite) =>
            {
                if (sprite)
                {
                    profileImage1.sprite = sprite;
                    profileImage1.enabled = true;
                }
            });
            profileName1.text = profileData.profile_name;
        }
        else
        {
            allSettingButton[11].SetActive(false);
        }
        // Playlists of type "2" hide tab 1, Playlist Info.
        if (playlistForSetting.type == "2")   /*Web Player*/
        {
            allSettingButton[1].SetActive(false);
        }
        else
        {
            allSettingButton[1].SetActive(true);
        }
        // Rebrand builds hide tab 6 here, and tabs 0, 9 and 10 together with their panels below.
        if(screenManager.isReBrand)
        {
            allSettingButton[6].SetActive(false);
        }
        else
        {
            allSettingButton[6].SetActive(true);
        }
        // Tab 13, the speed test, is re-shown on every open.
        allSettingButton[13].SetActive(true);
        if(screenManager.isReBrand)
        {
            allSettingButton[0].SetActive(false);
            allSettingPanel[0].SetActive(false);
            allSettingButton[9].SetActive(false);
            allSettingPanel[9].SetActive(false);
            allSettingButton[10].SetActive(false);
            allSettingPanel[10].SetActive(false);
        }
        // Both account popups are closed so that none stays open from a previous visit.
        logoutPopup.SetActive(false);
        deleteAccountPopup.SetActive(false);
        screenManager.SetActiveScreen(screenManager.settingScreen);
        // This must come after SetActiveScreen. allSettingButton[11].activeInHierarchy is false
        // while the settings screen itself is inactive, so checking earlier would always fall
        // through to Account Info.
        if(screenManager.isReBrand)
            Setting_PlaylistInfo();
        else if (allSettingButton[11].activeInHierarchy)
            Setting_ProfileInfo();
        else
            Setting_AccountInfo();
    }
    public void Setting_ProfileInfo()
    {
        // settingNameText is declared near the end of the class under the "Top" header.
        settingNameText.text = GetLocalized("Profile_Info");
        ProfileDataClass profileData = ProfileManager.Instance.openProfile;
        // Assumes openProfile is not null. Button_Setting only reaches this method when the
        // profile tab was shown for a profile with an id.
        profileName2.text = profileData.profile_name;
        profileImage2.enabled = false;
        ImageCacheManager.GetImage(profileData.profile_image, (sprite) =>
        {
            if (sprite)
            {
                profileImage2.sprite = sprite;
                profileImage2.enabled = true;
            }
        });
        // Tab 11 is the profile panel; OpenSetting hides every other panel.
        OpenSetting(11);
    }
    public void Button_Edit()
    {
        Debug.Log("ProfileEdit Button Click From Setting");
        ProfileDataClass profileData = ProfileManager.Instance.openProfile;
        ProfileManager.Instance.Button_EditProfile(profileData);
    }
    public void Setting_AccountInfo()
    {
        // The panel opens in its info view with the change-password view and both popups hidden,
        // whatever state it was left in.
        settingNameText.text = GetLocalized("Account_Info");
        OpenSetting(0);
        info.SetActive(true);
        changePassword.SetActive(false);
        logoutPopup.SetActive(false);
        deleteAccountPopup.SetActive(false);
        // A stored login shows the name and email; without one, the login/register prompt is shown
        // instead.
        if (SDKTest.HasPurpleLogin())
        {
            account.SetActive(true);
            loginAccount.SetActive(false);
            PurpleLoginDataClass pData = SDKTest.GetPurplelogin();
            // First and last name are joined with a space. A null email is shown as empty text.
            username.text = pData.data.user.first_name + " " + pData.data.user.last_name;
            email.text = pData.data.user.email ?? "";
        }
        else
        {
            account.SetActive(false);
            loginAccount.SetActive(true);
        }
    }
    /// <summary>
    /// Passing false here, as SwitchPlaylist and account deletion do, while logout passes true.
    /// </summary>
    public void Button_AllPlaylist() => PlaylistManager.Instance.CreatePlaylistObj(false);

    /*Change Password*/
    public void Button_ChangePassword()
    {
        info.SetActive(false);
        // All three fields are cleared so that an earlier attempt never carries over.
        currentPassword.text = newPassword.text = confirmNewPassword.text = "";
        changePassword.SetActive(true);
    }
    public void Submit_On_ChangePassword()
    {
        // Checks run in a fixed order and stop at the first failure: each field non-empty, then
        // new equals confirm, then every field at least 6 characters after trimming. For example,
        // "abc12 " trims to 5 characters and is rejected, although the match check compares the
        // untrimmed text.
        if (string.IsNullOrEmpty(currentPassword.text))
        {
            SettingToast(GetLocalized("Enter_Current_Password"));
            return;
        }
        if (string.IsNullOrEmpty(newPassword.text))
        {
            SettingToast(GetLocalized("Enter_New_Password"));
            return;
        }
        if (string.IsNullOrEmpty(confirmNewPassword.text))
        {
            SettingToast(GetLocalized("Enter_Confirm_Password"));
            return;
        }
        if (newPassword.text != confirmNewPassword.text)
        {
            SettingToast(GetLocalized("Password_Not_Matched"));
            return;
        }
        if (currentPassword.text.Trim().Length < 6 || newPassword.text.Trim().Length < 6 || confirmNewPassword.text.Trim().Length < 6)
        {
            SettingToast(GetLocalized("Password_ShouldBe_6"));
            return;
        }
        // The loader is switched off in both response callbacks.
        ScreenLoader.IsActive(true);
        // JsonUtility turns the PasswordData fields into JSON keys. confirmNewPassword is sent as
        // the new password, which equals newPassword after the match check above.
        string bodyJsonString = JsonUtility.ToJson(new PasswordData
        {
            current_password = currentPassword.text,
            new_password = confirmNewPassword.text
        });
        string url = screenManager.endPointData.endpoint.login + "/api/change-password";
        Debug.Log("ApiCall: " + url);
        // The bearer token comes from the stored login, so this assumes a login exists, which is
        // what the account view requires.
        SDKTest.SendApiRequest(url,
            SDKTest.RequestType.POST,
            new Dictionary<string, string>{
                {"Authorization", "Bearer " + SDKTest.GetPurplelogin().data.token}
            },
            bodyJsonString, null,
            (response) =>
            {
                Debug.Log(response);
                ScreenLoader.IsActive(false);
                // Success is detected by a substring of the response body. Any other successful
                // response only hides the loader and shows no toast.
                if (response.Contains("Password changed successfully"))
                {
                    // The stored password is updated so that it matches the server.
                    SDKTest.SavePurplePassword(confirmNewPassword.text);
                    SettingToast(GetLocalized("Password_Changed_Successfully"));
                    // Invoke finds the method by name, so renaming Button_BackFromSetting needs
                    // nameof, as used here, to keep working.
                    Invoke(nameof(Button_BackFromSetting), .5f);
                }
            },
            (error) =>
            {
                Debug.LogError(error);
                ScreenLoader.IsActive(false);
                // Server errors are told apart by message substrings. Any other text gets the
                // generic message.
                if (error.Contains("Invalid current password"))
                {
                    SettingToast(GetLocalized("Invalid_Current_Password"));
                }
                else if (error.Contains("The new password and current password must be different"))
                {
                    SettingToast(GetLocalized("Password_MustBe_Different"));
                }
                else
                {
                    SettingToast(GetLocalized("Something_Wrong"));
                }
            });
    }

    /*Logout Account*/
    public static int KeepCloudPlaylistAsLocal
    {
        get => PlayerPrefs.GetInt("KeepCloudPlaylistAsLocal", 0);
        set => PlayerPrefs.SetInt("KeepCloudPlaylistAsLocal", value);
    }
    public void Button_Logout()
    {
        // Child 0 is shown and child 1 hidden, so the popup always opens on its first view.
        logoutPopup.transform.GetChild(0).gameObject.SetActive(true);
        logoutPopup.transform.GetChild(1).gameObject.SetActive(false);
        logoutPopup.SetActive(true);
    }
    public void Logout_On_Logout(int keepAsLocal)
    {
        // Only 0 and 1 change the preference; any other value logs nothing and keeps the previous
        // setting before logging out.
        if (keepAsLocal == 0)
        {
            Debug.Log("Logout With No");
            KeepCloudPlaylistAsLocal = 0;
        }
        else if (keepAsLocal == 1)
        {
            Debug.Log("Logout With Yes,Keep");
            KeepCloudPlaylistAsLocal = 1;
        }
        // The loader is left on here; the playlist rebuild that follows is expected to take over
        // the screen.
        ScreenLoader.IsActive(true);
        SDKTest.DeletePurpleLogin();
        SDKTest.RemoveLastPlaylist();
        PlaylistManager.Instance.CreatePlaylistObj(true);
    }

    /*Delete Account*/
    public void Button_DeleteAccount()
    {
        enterPassword.text = "";
        deleteAccountPopup.SetActive(true);
    }
    /// <summary>
    /// Deletion takes two requests. The entered password is checked by a login call with the stored
    /// email, and only if it succeeds is the delete request sent with the stored bearer token.
    /// </summary>
    public void Delete_On_DeleteAccount()
    {
        if (string.IsNullOrEmpty(enterPassword.text))
        {
            SettingToast(GetLocalized("Enter_Password"));
            return;
        }
        ScreenLoader.IsActive(true);
        string urlLogin = screenManager.endPointData.endpoint.login + "/api/login";
        Debug.Log("ApiCall: " + urlLogin);
        WWWForm loginForm = new WWWForm();
        // The email and password are trimmed before sending.
        loginForm.AddField("email", SDKTest.GetPurplelogin().data.user.email.Trim());
        loginForm.AddField("password", enterPassword.text.Trim());
        SDKTest.SendApiRequest(urlLogin,
            SDKTest.RequestType.POST, null, null,
            loginForm,
            (response) =>
            {
                Debug.Log("Login Successfully");
                string url = screenManager.endPointData.endpoint.login + "/api/delete-account";
                Debug.Log("ApiCall: " + url);
                // This nested request runs only after the login check has returned successfully.
                SDKTest.SendApiRequest(url,
                    SDKTest.RequestType.DELETE,
                    new Dictionary<string, string>{
                    {"Authorization", "Bearer " + SDKTest.GetPurplelogin().data.token}
                        }, null, null,
                    (r) =>
                    {
                        Debug.Log(r);
                        ScreenLoader.IsActive(false);
                        SettingToast(GetLocalized("Account_Delete_Successfully"));
                        // After deletion the keep-as-local choice goes back to 0 and the stored
                        // login and last playlist are removed before the playlist list is rebuilt.
                        KeepCloudPlaylistAsLocal = 0;
                        SDKTest.DeletePurpleLogin();
                        SDKTest.RemoveLastPlaylist();
                        PlaylistManager.Instance.CreatePlaylistObj(false);
                    },
                    (error) =>
                    {
                        Debug.LogError(error);
                        ScreenLoader.IsActive(false);
                        SettingToast(GetLocalized("Something_Wrong"));
                    });
            },
            (error) =>
            {
                Debug.LogError(error);
                ScreenLoader.IsActive(false);
                // A wrong password is recognised by the server message text. Other failures show
                // the generic error.
                if (error.Contains("Invalid email or password"))
                {
                    SettingToast(GetLocalized("Invalid_Password"));
                }
                else
                {
                    SettingToast(GetLocalized("Something_Wrong"));
                }
            });
    }

    /*Login OR Register Account*/
    public void Button_Login_Register(int tab)
    {
        // The login screen replaces the settings screen. tab is passed on unchanged to choose
        // between login and register.
        screenManager.SetActiveScreen(screenManager.purpleLogInScreen);
        PurpleLoginManager.Instance.Button_Login_Register_ForSetting(tab);
    }

    /*Playlist Info*/
    public void Setting_PlaylistInfo()
    {
        settingNameText.text = GetLocalized("Playlist_Info");
        // dnsOffImage is visible when ShowDNS is 0, the default.
        dnsOffImage.SetActive(ShowDNS == 0);
        // && binds tighter than ||. The multi-profile button needs a non-"5" playlist without
        // activateDeviceCode. Keep-as-local also appears for type "5" when app_conf.multi_profile
        // is "true". For example, type "5" with multi_profile "true" shows only keep-as-local, and
        // the container at child 8 stays visible.
        bool showMultiProfileButton = playlistForSetting.type != "5" && string.IsNullOrEmpty(playlistForSetting.activateDeviceCode);
        bool showKeepAsLocalButton = playlistForSetting.type != "5" && string.IsNullOrEmpty(playlistForSetting.activateDeviceCode) ||
            playlistForSetting.type == "5" && DataFetchManager.Instance.codeData.app_conf.multi_profile == "true";
        // These paths depend on the panel layout: child 8 of panel 1 is a container whose children
        // toggle the two buttons.
        allSettingPanel[1].transform.GetChild(8).GetChild(0).gameObject.SetActive(showMultiProfileButton);
        allSettingPanel[1].transform.GetChild(8).GetChild(1).GetChild(0).gameObject.SetActive(showMultiProfileButton);
        allSettingPanel[1].transform.GetChild(8).GetChild(1).GetChild(1).gameObject.SetActive(showKeepAsLocalButton);
        allSettingPanel[1].transform.GetChild(8).gameObject.SetActive(showMultiProfileButton || showKeepAsLocalButton);
        // The panel is opened before the cache check, so returning early still shows the values
        // from the last fetch.
        OpenSetting(1);
        // Skips the network call when the same playlist (same local_id) was already fetched. A
        // failed fetch sets playlistInfo to null, so the ids no longer match and the next visit
        // retries.
        if (playlistInfo?.local_id == playlistForSetting?.local_id) return;
        playlistInfo = playlistForSetting;
        // All fields are cleared before fetching so that a new playlist never shows the previous
        // playlist's values while loading.
        playlistNameText.text = UserNameText.text = accountStatusText.text = isTrialText.text = activeConnectionText.text =
        createdDateText.text = expiredDateText.text = maxConnectionText.text = "";
        // Type "1", or type "5" when app_mode is "Xstream" or "MacKey", uses the player_api.php
        // lookup.
        if (playlistInfo.type == "1" || (playlistInfo.type == "5" && (DataFetchManager.Instance.codeData.app_mode == "Xstream"
            || DataFetchManager.Instance.codeData.app_mode == "MacKey")))  /*Xstream*/
        {
            ScreenLoader.IsActive(true);
            // ValidateXstream is a local function declared below. C# allows calling a local
            // function before its declaration.
            ValidateXstream((response) =>
            {
                ScreenLoader.IsActive(false);
                // An empty string is how ValidateXstream reports that both the GET and the POST
                // attempt failed.
                if (string.IsNullOrEmpty(response))
                {
                    playlistInfo = null;
                    return;
                }
                Debug.Log("XstreamValidation_Success");
                // JsonUtility maps the response onto UserInfoRoot, so only fields declared on that
                // class are read.
                UserInfoRoot root = JsonUtility.FromJson<UserInfoRoot>(response);
                playlistNameText.text = playlistInfo.playlist_name;
                UserNameText.text = root.user_info.username;
                accountStatusText.text = root.user_info.status;
                // Only "0" is shown as "No"; any other value, including empty, is shown as "Yes".
                isTrialText.text = root.user_info.is_trial == "0" ? "No" : "Yes";
                activeConnectionText.text = root.user_info.active_cons;
                createdDateText.text = FormatDate(root.user_info.created_at, "dd MMM yyyy");
                // An empty exp_date is shown as "N/A" instead of the empty string FormatDate would
                // return.
                expiredDateText.text = string.IsNullOrEmpty(root.user_info.exp_date) ? "N/A" : FormatDate(root.user_info.exp_date, "dd MMM yyyy");
                maxConnectionText.text = root.user_info.max_connections;
            });
        }
        // Tries a GET with the credentials in the query string first. On error it retries as a
        // POST with a form body, and it passes an empty string to callback when both fail, so
        // callback runs exactly once per call.
        void ValidateXstream(System.Action<string> callback)
        {
            // The username and password are escaped with EscapeDataString so that characters such
            // as & or = do not break the query.
            string url = playlistInfo.dns + "/player_api.php?username=" + System.Uri.EscapeDataString(playlistInfo.username) + "&password=" + System.Uri.EscapeDataString(playlistInfo.password);
            // The log prints only the base path, keeping the credentials out of the log.
            Debug.Log("ApiCall: " + playlistInfo.dns + "/player_api.php");
            SDKTest.SendApiRequest(url, SDKTest.RequestType.GET, null, null, null,
                (response) =>
                {
                    callback?.Invoke(response);
                },
                (error) =>
                {
                    Debug.LogError("XstreamValidation_GetError: " + error);
                    // WWWForm encodes the fields itself, so no manual escaping is needed for the
                    // POST retry.
                    WWWForm form = new WWWForm();
                    form.AddField("username", playlistInfo.username);
                    form.AddField("password", playlistInfo.password);
                    string postUrl = playlistInfo.dns + "/player_api.php";
                    Debug.Log("ApiCall: " + postUrl);
                    SDKTest.SendApiRequest(postUrl, SDKTest.RequestType.POST, null, null, form,
                        (response) =>
                        {
                            callback?.Invoke(response);
                        },
                        (postError) =>
                        {
                            Debug.LogError("XstreamValidation_PostError: " + postError);
                            callback?.Invoke(string.Empty);
                        }, true);
                }, true);
        }
        /*OneStream*/
        if (playlistInfo.type == "4")
        {
            ScreenLoader.IsActive(true);
            // The token is sent both as a query parameter and as a header, with a null token sent
            // as empty in the header.
            string url = playlistInfo.dns + "/play/b2c/v1/user-info?token=" + playlistInfo.auth_token;
            Debug.Log("ApiCall: " + playlistInfo.dns + "/play/b2c/v1/user-info");
            SDKTest.SendApiRequest(url, SDKTest.RequestType.GET,
                new Dictionary<string, string> {
                    { "token", playlistInfo.auth_token ?? "" }
            }, null, null,
            (response) =>
            {
                ScreenLoader.IsActive(false);
                Debug.Log("OneStreamValidation_PostSuccess" + response);
                playlistNameText.text = playlistInfo.playlist_name;
                // Expects a "user_info" object containing each key read below. The trial field is
                // not read for this type and is always shown as "No".
                JObject json = JObject.Parse(response);
                UserNameText.text = (json["user_info"]["username"]).ToString();
                accountStatusText.text = (json["user_info"]["status"]).ToString();
                isTrialText.text = "No";
                activeConnectionText.text = (json["user_info"]["active_connections"]).ToString();
                createdDateText.text = FormatDate((json["user_info"]["created_at"]).ToString(), "dd MMM yyyy");
                // An empty expire_at is shown as "N/A".
                expiredDateText.text = string.IsNullOrEmpty((json["user_info"]["expire_at"]).ToString()) ? "N/A" : FormatDate((json["user_info"]["expire_at"]).ToString(), "dd MMM yyyy");
                maxConnectionText.text = (json["user_info"]["max_connections"]).ToString();

            },
            (error) =>
            {
                Debug.LogError("OneStreamValidation_PostError: " + error);
                ScreenLoader.IsActive(false);
                // Clearing playlistInfo makes the next visit fetch again instead of using the
                // cache check.
                playlistInfo = null;
            }, true);
        }
    }
    /// <summary>
    /// Stored in PlayerPrefs with a default of 0. It is read by Setting_PlaylistInfo and DNS_Toggle
    /// to set dnsOffImage.
    /// </summary>
    public static int ShowDNS
    {
        get => PlayerPrefs.GetInt("ShowDNS", 0);
        set => PlayerPrefs.SetInt("ShowDNS", value);
    }
    public void DNS_Toggle()
    {
        // The current state is read from the visible image rather than from the preference, so the
        // image and ShowDNS must be kept in step, as both branches do.
        if (dnsOffImage.activeInHierarchy)
        {
            dnsOffImage.SetActive(false);
            ShowDNS = 1;
        }
        else if (!dnsOffImage.activeInHierarchy)
        {
            dnsOffImage.SetActive(true);
            ShowDNS = 0;
        }
    }
    /// <summary>
    /// Nothing changes unless the user confirms. On Yes, the last playlist is forgotten, the detail
    /// screen and dashboard are reset, and the playlist list is rebuilt.
    /// </summary>
    public void SwitchPlaylist()
    {
        screenManager.ShowExitPopup(GetLocalized("Switch_Playlist"), GetLocalized("Switch_Playlist_Note"),
                GetLocalized("Yes"), GetLocalized("No"),
            () =>
            {
                SDKTest.RemoveLastPlaylist();
                ScreenLoader.IsActive(true);
                DetailManager.Instance.BackFromDetailSceen(true);
                screenManager.SetActiveScreen(screenManager.playlistScreen);
                DeshBoardManager.Instance.ResetDeshBoard();
                PlaylistManager.Instance.CreatePlaylistObj(false);
            });
    }

    /*Player Selection*/
    public static int StreamFormat
    {
        get => PlayerPrefs.GetInt("StreamFormat", 0);
        set => PlayerPrefs.SetInt("StreamFormat", value);
    }
    public void Setting_PlayerSelection()
    {
        settingNameText.text = GetLocalized("Stream_Setting");
        // The radio pattern used throughout the class: the chosen option shows its "on" image and
        // hides its parent's background Image, while the other option does the opposite.
        TsOnImage.SetActive(StreamFormat == 0);
        TsOnImage.transform.parent.GetComponent<Image>().enabled = !(StreamFormat == 0);
        M3u8OnImage.SetActive(StreamFormat == 1);
        M3u8OnImage.transform.parent.GetComponent<Image>().enabled = !(StreamFormat == 1);
        OpenSetting(2);
    }
    public void TsButton()
    {
        // Pressing the option that is already selected does nothing.
        if (!TsOnImage.activeInHierarchy)
        {
            TsOnImage.SetActive(true);
            TsOnImage.transform.parent.GetComponent<Image>().enabled = false;
            M3u8OnImage.SetActive(false);
            M3u8OnImage.transform.parent.GetComponent<Image>().enabled = true;
            StreamFormat = 0;
        }
    }
    public void M3u8Button()
    {
        if (!M3u8OnImage.activeInHierarchy)
        {
            TsOnImage.SetActive(false);
            TsOnImage.transform.parent.GetComponent<Image>().enabled = true;
            M3u8OnImage.SetActive(true);
            M3u8OnImage.transform.parent.GetComponent<Image>().enabled = false;
            StreamFormat = 1;
        }
    }
    /// <summary>
    /// Unlike the option buttons, this writes the preference and refreshes the images even when TS
    /// is already selected, and always shows a toast.
    /// </summary>
    public void Button_ResetStreamFormat()
    {
        StreamFormat = 0;
        TsOnImage.SetActive(true);
        TsOnImage.transform.parent.GetComponent<Image>().enabled = false;
        M3u8OnImage.SetActive(false);
        M3u8OnImage.transform.parent.GetComponent<Image>().enabled = true;
        SettingToast(GetLocalized("Stream_Format_Reset"));
    }

    /*Time Format*/
    public static int TimeFormat
    {
        get => PlayerPrefs.GetInt("TimeFormat", 0);
        set => PlayerPrefs.SetInt("TimeFormat", value);
    }
    public void Setting_TimeFormat()
    {
        settingNameText.text = GetLocalized("Time_Format");
        minHourOnImage.SetActive(TimeFormat == 0);
        minHourOnImage.transform.parent.GetComponent<Image>().enabled = !(TimeFormat == 0);
        maxHourOnImage.SetActive(TimeFormat == 1);
        maxHourOnImage.transform.parent.GetComponent<Image>().enabled = !(TimeFormat == 1);
        OpenSetting(3);
    }
    public void MinHourButton()
    {
        if (!minHourOnImage.activeInHierarchy)
        {
            minHourOnImage.SetActive(true);
            minHourOnImage.transform.parent.GetComponent<Image>().enabled = false;
            maxHourOnImage.SetActive(false);
            maxHourOnImage.transform.parent.GetComponent<Image>().enabled = true;
            TimeFormat = 0;
            // The labels are updated and re-laid-out immediately instead of waiting for the next
            // FixedUpdate.
            SetTime();
            TMP_Text_ForceMeshUpdate();
        }
    }
    public void MaxHourButton()
    {
        if (!maxHourOnImage.activeInHierarchy)
        {
            minHourOnImage.SetActive(false);
            minHourOnImage.transform.parent.GetComponent<Image>().enabled = true;
            maxHourOnImage.SetActive(true);
            maxHourOnImage.transform.parent.GetComponent<Image>().enabled = false;
            TimeFormat = 1;
            SetTime();
            TMP_Text_ForceMeshUpdate();
        }
    }
    public void Button_ResetTimeFormat()
    {
        minHourOnImage.SetActive(true);
        minHourOnImage.transform.parent.GetComponent<Image>().enabled = false;
        maxHourOnImage.SetActive(false);
        maxHourOnImage.transform.parent.GetComponent<Image>().enabled = true;
        TimeFormat = 0;
        SetTime();
        TMP_Text_ForceMeshUpdate();
        SettingToast(GetLocalized("Time_Format_Reset"));
    }
    /// <summary>
    /// Uses the culture of the chosen language, not the device's. The date is "ddd\ndd MMM", two
    /// lines. For example, in "en" on a Monday at 14:05, TimeFormat 0 gives "02:05 PM" and 1 gives
    /// "14:05", with the date "Mon\n03 Mar" on the third of March.
    /// </summary>
    private void SetTime()
    {
        var now = System.DateTime.Now;
        var culture = new System.Globalization.CultureInfo(languageCodeForTime[LanguageId]);
        string dateString = now.ToString("ddd\ndd MMM", culture);
        string timeString = TimeFormat == 1 ? now.ToString("HH:mm", culture) : now.ToString("hh:mm tt", culture);
        foreach (var text in dateTexts)
        {
            if (text != null)
                text.text = dateString;
        }
        foreach (var text in timeTexts)
        {
            if (text != null)
                text.text = timeString;
        }
    }
    /// <summary>
    /// Text widths change when switching between 12- and 24-hour formats. The meshes are rebuilt
    /// first, then the layouts of each date text's parent and grandparent, so the containers resize
    /// in the same frame.
    /// </summary>
    public void TMP_Text_ForceMeshUpdate()
    {
        foreach (var text in dateTexts)
        {
            if (text != null)
                text.ForceMeshUpdate();
        }
        foreach (var text in timeTexts)
        {
            if (text != null)
                text.ForceMeshUpdate();
        }
        foreach (var text in dateTexts)
        {
            if (text != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(text.transform.parent.GetComponent<RectTransform>());
                LayoutRebuilder.ForceRebuildLayoutImmediate(text.transform.parent.parent?.GetComponent<RectTransform>());
            }
        }
    }

    /*Clear Cache*/
    public void Setting_ClearCache()
    {
        settingNameText.text = GetLocalized("Clear_Cache");
        OpenSetting(4);
    }
    public void ClearCacheButton()
    {
        ClearAllCache();
    }
    public void ClearAllCache()
    {
        // Caching.ClearCache empties Unity's asset bundle cache and returns whether it succeeded.
        // The success toast is shown either way.
        if (Caching.ClearCache())
        {
            Debug.Log("Unity Cache Cleared");
        }
        Debug.Log("✅ All cache cleared");
        SettingToast(GetLocalized("Clear_Cache_Successfully"));
    }

    /*Change Language*/
    public static int LanguageId
    {
        get => PlayerPrefs.GetInt("LanguageId", 0);
        set => PlayerPrefs.SetInt("LanguageId", value);
    }
    public void Setting_ChangeLanguage()
    {
        settingNameText.text = GetLocalized("Change_Language");
        // Marks the entry whose index equals LanguageId using the same on-image and
        // parent-background pattern as the other option groups.
        for (int i = 0; i < languageOnImage.Length; i++)
        {
            languageOnImage[i].SetActive(i == LanguageId);
            languageOnImage[i].transform.parent.GetComponent<Image>().enabled = !(i == LanguageId);
        }
        OpenSetting(5);
    }
    /// <summary>
    /// The new id is saved only after the user confirms. The active scene is then reloaded so that
    /// the whole UI is built again in the new language.
    /// </summary>
    public void Button_ChangeLanguage(int id)
    {
        screenManager.ShowExitPopup(GetLocalized("Restart"), GetLocalized("Restart_Note"),
            GetLocalized("Restart"), GetLocalized("Cancel"),
            () =>
            {
                LanguageId = id;
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            });
    }
    /// <summary>
    /// The dictionary is replaced before parsing, so a parse failure leaves it empty and every
    /// GetLocalized call returns the placeholder. When an original key appears twice, its later
    /// translation wins.
    /// </summary>
    public void LoadLanguage()
    {
        localizedText = new Dictionary<string, string>();
        string languageJson = languageJsonFile[LanguageId].text;
        allTranslate = JsonUtility.FromJson<AllTranslateData>(languageJson);
        if (allTranslate != null && allTranslate.items != null)
        {
            foreach (var item in allTranslate.items)
            {
                localizedText[item.original] = item.translate;
            }
            Debug.Log($"Loaded language: {languageCodeForTime[LanguageId]} ({localizedText.Count} entries)");
        }
        else
        {
            Debug.LogError("Failed to parse JSON for language: " + languageCodeForTime[LanguageId]);
        }
    }
    /// <summary>
    /// Never returns null. A missing key, or a call before LoadLanguage, yields a fixed placeholder
    /// that makes untranslated text visible on screen.
    /// </summary>
    public static string GetLocalized(string key)
    {
        if (localizedText != null && localizedText.ContainsKey(key))
        {
            return localizedText[key];
        }
        return "-*-*-*-*-*-";
    }

    /*Privacy Policy*/
    public void Setting_PrivacyPolicy() => Application.OpenURL(screenManager.endPointData.agreement.privacy_policy);

    /*Speed Test*/
    public void Setting_SpeedTest()
    {
        settingNameText.text = GetLocalized("Speed_Test");
        OpenSetting(13);
    }

    /*General Settings*/
    public void Setting_GeneralSettings()
    {
        // Each of the three switches defaults to 1 (on) when nothing is stored.
        settingNameText.text = GetLocalized("General_Setting");
        channelOnImage.SetActive(AutoUpdateChannel == 1);
        channelOnImage.transform.parent.GetComponent<Image>().enabled = !(AutoUpdateChannel == 1);
        seriesOnImage.SetActive(AutoUpdateSeries == 1);
        seriesOnImage.transform.parent.GetComponent<Image>().enabled = !(AutoUpdateSeries == 1);
        movieOnImage.SetActive(AutoUpdateMovie == 1);
        movieOnImage.transform.parent.GetComponent<Image>().enabled = !(AutoUpdateMovie == 1);
        OpenSetting(7);
    }
    public static int AutoUpdateChannel
    {
        get => PlayerPrefs.GetInt("AutoUpdateChannel", 1);
        set => PlayerPrefs.SetInt("AutoUpdateChannel", value);
    }
    /// <summary>
    /// Same toggle pattern as DNS_Toggle: the visible on-image decides the new state, and the
    /// preference is written to match. AutoUpdateSeriesButton and AutoUpdateMovieButton repeat it.
    /// </summary>
    public void AutoUpdateChannelButton()
    {
        if (channelOnImage.activeInHierarchy)
        {
            channelOnImage.SetActive(false);
            channelOnImage.transform.parent.GetComponent<Image>().enabled = true;
            AutoUpdateChannel = 0;
        }
        else if (!channelOnImage.activeInHierarchy)
        {
            channelOnImage.SetActive(true);
            channelOnImage.transform.parent.GetComponent<Image>().enabled = false;
            AutoUpdateChannel = 1;
        }
    }
    public static int AutoUpdateSeries
    {
        get => PlayerPrefs.GetInt("AutoUpdateSeries", 1);
        set => PlayerPrefs.SetInt("AutoUpdateSeries", value);
    }
    public void AutoUpdateSeriesButton()
    {
        if (seriesOnImage.activeInHierarchy)
        {
            seriesOnImage.SetActive(false);
            seriesOnImage.transform.parent.GetComponent<Image>().enabled = true;
            AutoUpdateSeries = 0;
        }
        else if (!seriesOnImage.activeInHierarchy)
        {
            seriesOnImage.SetActive(true);
            seriesOnImage.transform.parent.GetComponent<Image>().enabled = false;
            AutoUpdateSeries = 1;
        }
    }
    public static int AutoUpdateMovie
    {
        get => PlayerPrefs.GetInt("AutoUpdateMovie", 1);
        set => PlayerPrefs.SetInt("AutoUpdateMovie", value);
    }
    public void AutoUpdateMovieButton()
    {
        if (movieOnImage.activeInHierarchy)
        {
            movieOnImage.SetActive(false);
            movieOnImage.transform.parent.GetComponent<Image>().enabled = true;
            AutoUpdateMovie = 0;
        }
        else if (!movieOnImage.activeInHierarchy)
        {
            movieOnImage.SetActive(true);
            movieOnImage.transform.parent.GetComponent<Image>().enabled = false;
            AutoUpdateMovie = 1;
        }
    }

    #region Parental
    /// <summary>
    /// The key uses the profile's local_id when the open playlist has a user_id, and otherwise the
    /// playlist's own local_id. For example, a playlist with user_id "u1" and profile local_id 3
    /// stores "ParentalPassword_3".
    /// </summary>
    public void SetPassword(string password)
    {
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        PlayerPrefs.SetString("ParentalPassword_" + userId, password);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Compares the input with the stored value for the same key; the value is read back fresh each
    /// time rather than cached.
    /// </summary>
    public bool IsPasswordCorrect(string input)
    {
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        return PlayerPrefs.GetString("ParentalPassword_" + userId, "") == input;
    }
    /// <summary>
    /// True as soon as the key exists. Setting_ParentalControl uses this to choose between setting
    /// a new password and asking for the existing one.
    /// </summary>
    public bool HasPassword()
    {
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        return PlayerPrefs.HasKey("ParentalPassword_" + userId);
    }
    /// <summary>
    /// Writes the new password only when the old one matches, and returns whether it did.
    /// </summary>
    public bool ChangePassword(string oldPassword, string newPassword)
    {
        if (IsPasswordCorrect(oldPassword))
        {
            SetPassword(newPassword);
            return true;
        }
        return false;
    }
    /// <summary>
    /// JsonUtility cannot serialize a bare List at the top level, so the list is wrapped in an
    /// object with a categories field.
    /// </summary>
    [System.Serializable]
    private class Wrapper
    {
        public List<string> categories = new List<string>();
    }
    private static string GetKey(string userId) => "LockedCategories_" + userId;
    /// <summary>
    /// A category already in the list is not added again, and nothing is saved in that case.
    /// </summary>
    public void LockCategory(string category)
    {
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        List<string> list = GetLockedCategories(userId);
        if (!list.Contains(category))
        {
            list.Add(category);
            SaveLockedCategories(userId, list);
        }
    }
    /// <summary>
    /// Saves only when the category was present.
    /// </summary>
    public void UnlockCategory(string category)
    {
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        List<string> list = GetLockedCategories(userId);
        if (list.Contains(category))
        {
            list.Remove(category);
            SaveLockedCategories(userId, list);
        }
    }
    public bool IsCategoryLocked(string category)
    {
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        List<string> list = GetLockedCategories(userId);
        return list.Contains(category);
    }
    /// <summary>
    /// PlayerPrefs.Save flushes at once so that the lock survives an abrupt exit.
    /// </summary>
    private static void SaveLockedCategories(string userId, List<string> list)
    {
        Wrapper wrapper = new Wrapper { categories = list };
        string json = JsonUtility.ToJson(wrapper);
        PlayerPrefs.SetString(GetKey(userId), json);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// With no stored key the "{}" default parses to a Wrapper whose field initializer gives an
    /// empty list. The ?? fallback also covers a null result.
    /// </summary>
    private static List<string> GetLockedCategories(string userId)
    {
        string json = PlayerPrefs.GetString(GetKey(userId), "{}");
        Wrapper wrapper = JsonUtility.FromJson<Wrapper>(json);
        return wrapper?.categories ?? new List<string>();
    }
    /// <summary>
    /// Takes the user id explicitly instead of computing it from the open profile, so locks can be
    /// removed for a profile or playlist that is not open.
    /// </summary>
    public static void RemoveLockedCategoriesKey(string userId)
    {
        string key = GetKey(userId);
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Resets the two Images under child 1 of the input and forces Password content type so the
    /// entry starts masked and empty. The panel then scales from zero to full size over 0.25 s with
    /// DOTween's OutBack ease, and the input gets focus.
    /// </summary>
    public void OpenParentalPasswordPopup(System.Action onSuccess)
    {
        popupPasswordInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
        popupPasswordInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        popupPasswordInput.contentType = TMP_InputField.ContentType.Password;
        popupPasswordInput.text = string.Empty;
        _onSuccessCallback = onSuccess;
        parentalPasswordPopup.SetActive(true);
        parentalPasswordPopup.transform.GetChild(0).transform.localScale = Vector3.zero;
        parentalPasswordPopup.transform.GetChild(0).transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBack);
        popupPasswordInput.Select();
        popupPasswordInput.ActivateInputField();
    }
    /// <summary>
    /// Whitespace-only input is rejected before comparison. On a match the popup closes and the
    /// stored callback runs; on a mismatch the popup stays open.
    /// </summary>
    public void Parental_Button_SubmitOnParentalPasswordPopup()
    {
        if (string.IsNullOrWhiteSpace(popupPasswordInput.text))
        {
            SettingToast(GetLocalized("Enter_Password"));
            Debug.Log("Parent Password cannot be empty.");
            return;
        }
        if (IsPasswordCorrect(popupPasswordInput.text))
        {
            parentalPasswordPopup.SetActive(false);
            _onSuccessCallback?.Invoke();
        }
        else
        {
            SettingToast(GetLocalized("Please_Enter_Correct_Parental_Password"));
            Debug.Log("Incorrect Password");
        }
    }

    /// <summary>
    /// Each visit opens tab 12, takes a new snapshot of the locked categories for
    /// HasLockedCategoryChanged, and starts in the set-new mode when no password exists or in the
    /// confirm mode when one does.
    /// </summary>
    public void Setting_ParentalControl()
    {
        settingNameText.text = GetLocalized("Parental_Control");
        OpenSetting(12);  
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        _initialLockedCategories = new(GetLockedCategories(userId));
        if (!HasPassword())
        {
            // No password → Show: Set new password
            SetupUI(ParentalMode.SetNewPassword);
        }
        else if (HasPassword())
        {
            // Password exists → Show: Confirm password
            SetupUI(ParentalMode.ConfirmPassword);
        }
    }
    // Set Parental Panel Mode
    private void SetupUI(ParentalMode mode)
    {
        setYourParentPassword.SetActive(false);
        selectParentalPassAction.SetActive(false);
        loadCategoryPanel.SetActive(false);
        currentMode = mode;
        oldPasswordInput.text = string.Empty;
        oldPasswordInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
        oldPasswordInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        oldPasswordInput.contentType = TMP_InputField.ContentType.Password;
        parentalPasswordInput.text = string.Empty;
        parentalPasswordInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
        parentalPasswordInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        parentalPasswordInput.contentType = TMP_InputField.ContentType.Password;
        confirmParentalPasswordInput.text = string.Empty;
        confirmParentalPasswordInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
        confirmParentalPasswordInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        confirmParentalPasswordInput.contentType = TMP_InputField.ContentType.Password;
        switch (mode)
        {
            case ParentalMode.SetNewPassword:
                headerText.text = GetLocalized("Set_Your_Parental_Password");
                oldPasswordInput.gameObject.SetActive(false);
                parentalPasswordInput.gameObject.SetActive(true);
                confirmParentalPasswordInput.gameObject.SetActive(true);
                submitButton.SetActive(true);
                confirmButton.SetActive(false);
                break;
            case ParentalMode.ConfirmPassword:
                headerText.text = GetLocalized("Enter_Your_Parental_Password");
                oldPasswordInput.gameObject.SetActive(false);
                parentalPasswordInput.gameObject.SetActive(true);
                confirmParentalPasswordInput.gameObject.SetActive(false);
                submitButton.SetActive(false);
                confirmButton.SetActive(true);
                break;
            case ParentalMode.ChangePassword:
                headerText.text = GetLocalized("Set_Your_Parental_Password");
                oldPasswordInput.gameObject.SetActive(true);
                parentalPasswordInput.gameObject.SetActive(true);
                confirmParentalPasswordInput.gameObject.SetActive(true);
                submitButton.SetActive(true);
                confirmButton.SetActive(false);
                break;
        }
        setYourParentPassword.SetActive(true);
        // The set-new and confirm modes focus the new-password input, and the change mode focuses
        // the old-password input.
        if (mode == ParentalMode.SetNewPassword || mode == ParentalMode.ConfirmPassword)
        {
            parentalPasswordInput.Select();
            parentalPasswordInput.ActivateInputField();
        }
        else if (mode == ParentalMode.ChangePassword)
        {
            oldPasswordInput.Select();
            oldPasswordInput.ActivateInputField();
        }
    }
    /// <summary>
    /// The ConfirmPassword mode has its own button, so this only acts for SetNewPassword and
    /// ChangePassword. The checks stop at the first failure: password filled, exactly 4 characters,
    /// confirm filled, exactly 4 characters, then equal. For example, "12345" fails the length
    /// check while "1234" twice passes.
    /// </summary>
    public void Parental_Button_Submit()
    {
        if (currentMode == ParentalMode.SetNewPassword || currentMode == ParentalMode.ChangePassword)
        {
            if (string.IsNullOrWhiteSpace(parentalPasswordInput.text))
            {
                SettingToast(GetLocalized("Enter_Parental_Password"));
                Debug.Log("Parental Password cannot be empty.");
                return;
            }
            if (parentalPasswordInput.text.Length != 4)
            {
                SettingToast(GetLocalized("Parental_Password_Should_be_4_digit"));
                Debug.Log("Parental Password Should be 4 digit");
                return;
            }
            if (string.IsNullOrWhiteSpace(confirmParentalPasswordInput.text))
            {
                SettingToast(GetLocalized("Enter_Confirm_Password"));
                Debug.Log("Confirm Password cannot be empty.");
                return;
            }
            if (confirmParentalPasswordInput.text.Length != 4)
            {
                SettingToast(GetLocalized("Confirm_Parental_Password_Should_be_4_digit"));
                Debug.Log("Confirm Parental Password Should be 4 digit");
                return;
            }
            if (parentalPasswordInput.text != confirmParentalPasswordInput.text)
            {
                SettingToast(GetLocalized("Password_Not_Matched"));
                Debug.Log("Parent and Confirm Passwords do not match.");
                return;
            }
            if (currentMode == ParentalMode.SetNewPassword)
            {
                SetPassword(parentalPasswordInput.text);
                SettingToast(GetLocalized("Password_set_successfully"));
                Debug.Log("Password set successfully.");
                // Re-entering the parental control panel finds the new password and switches to
                // the confirm mode, which also retakes the locked-category snapshot.
                Setting_ParentalControl();
            }
            else if (currentMode == ParentalMode.ChangePassword)
            {
                // The old-password field is checked only after the new and confirm fields have
                // passed.
                if (string.IsNullOrWhiteSpace(oldPasswordInput.text))
                {
                    SettingToast(GetLocalized("Enter_Your_Old_Password"));
                    Debug.Log("Old Password cannot be empty.");
                    return;
                }
                if (ChangePassword(oldPasswordInput.text, parentalPasswordInput.text))
                {
                    if(oldPasswordInput.text == parentalPasswordInput.text)
                    {
                        SettingToast(GetLocalized("Current_password_cannot_be_the_same_as_the_new_password"));
                        Debug.Log("current password cannot be the same as the new password.");
                        return;
                    }
                    SettingToast(GetLocalized("Password_Changed_Successfully"));
                    Debug.Log("Password changed successfully.");
                    Setting_ParentalControl();
                }
                else
                {
                    SettingToast(GetLocalized("Old_Password_Was_Incorrect"));
                    Debug.Log("Old password is incorrect.");
                }
            }
        }
    }
    /// <summary>
    /// A correct password replaces the password panel with the action selection panel; a wrong one
    /// keeps the input so the user can retry.
    /// </summary>
    public void Parental_Button_Confirm()
    {
        if (string.IsNullOrWhiteSpace(parentalPasswordInput.text))
        {
            SettingToast(GetLocalized("Enter_Password"));
            Debug.Log("Parent Password cannot be empty.");
            return;
        }
        if (IsPasswordCorrect(parentalPasswordInput.text))
        {
            Debug.Log("Access granted.");
            setYourParentPassword.SetActive(false);
            selectParentalPassAction.SetActive(true);
        }
        else
        {
            SettingToast(GetLocalized("Enter_Correct_Password"));
            Debug.Log("Incorrect password.");
        }
    }
    /// <summary>
    /// Feeds the live, movie and series category lists into their scrolls. Type "2" playlists hide
    /// the movie and series sections at children 1 and 2. If movies are empty the user is offered a
    /// load; the series offer appears only when movies are present but series are empty.
    /// </summary>
    public void Parental_Button_LoadCategory()
    {
        Debug.Log("Call Load Category");
        selectParentalPassAction.SetActive(false);
        loadCategoryPanel.SetActive(true);
        List<CategoryDataClass> liveCategories = dataFatch.liveCategories;
        liveTVParentalCategoryScroll.allCategoryForSetting = liveCategories;
        liveTVParentalCategoryScroll.scroller.ReloadData();
        // GetLocalized never returns null, so the empty string is used only when the list has
        // items.
        liveTVParentalCategoryErrorNote.text = liveCategories.Count <= 0 ? GetLocalized("LiveTV_data_not_found") ?? "" : "";
        if (playlistForSetting.type != "2")
        {
            loadCategoryPanel.transform.GetChild(1).gameObject.SetActive(true);
            List<CategoryDataClass> movieCategories = dataFatch.movieCategories;
            moviesParentalCategoryScroll.allCategoryForSetting = movieCategories;
            moviesParentalCategoryScroll.scroller.ReloadData();
            moviesParentalCategoryErrorNote.text = movieCategories.Count <= 0 ? GetLocalized("Movies_data_not_found") ?? "" : "";
            loadCategoryPanel.transform.GetChild(2).gameObject.SetActive(true);
            List<CategoryDataClass> seriesCategories = dataFatch.seriesCategories;
            seriesParentalCategoryScroll.allCategoryForSetting = seriesCategories;
            seriesParentalCategoryScroll.scroller.ReloadData();
            seriesParentalCategoryErrorNote.text = seriesCategories.Count <= 0 ? GetLocalized("Series_data_not_found") ?? "" : "";
            if (movieCategories.Count <= 0)
            {
                screenManager.ShowExitPopup(GetLocalized("Movies"), GetLocalized("Load_Movies_Note"),
                GetLocalized("Yes"), GetLocalized("No"),
                () =>
                {
                    // The same DataFetch call with -1 is made from the movie offer and the series
                    // offer.
                    dataFatch.DataFetch(ProfileManager.Instance.openPlaylist, -1);
                });
            }
            else if (seriesCategories.Count <= 0)
            {
                screenManager.ShowExitPopup(GetLocalized("Series"), GetLocalized("Load_Series_Note"),
                GetLocalized("Yes"), GetLocalized("No"),
                () =>
                {
                    dataFatch.DataFetch(ProfileManager.Instance.openPlaylist, -1);
                });
            }
        }
        else if (playlistForSetting.type == "2")   /*Web Player*/
        {
            loadCategoryPanel.transform.GetChild(1).gameObject.SetActive(false);
            loadCategoryPanel.transform.GetChild(2).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Resets the parental panel into the change mode with the old-password input shown and
    /// focused.
    /// </summary>
    public void Parental_Button_ChangePassword()
    {
        SetupUI(ParentalMode.ChangePassword);
    }

    /// <summary>
    /// Returns false if no snapshot was taken. Otherwise, differing counts mean a change, and equal
    /// counts are compared as sets, ignoring order. For example, [A,B] against [B,A] gives false,
    /// while [A,B] against [A,C] gives true.
    /// </summary>
    public bool HasLockedCategoryChanged()
    {
        if (_initialLockedCategories == null) return false;
        string userId = !string.IsNullOrEmpty(profileManager.openPlaylist.user_id) ? profileManager.openProfile.local_id.ToString() : profileManager.openPlaylist.local_id.ToString();
        var currentLockedCategories = GetLockedCategories(userId);
        if (_initialLockedCategories.Count != currentLockedCategories.Count)
            return true;
        var initialSet = new HashSet<string>(_initialLockedCategories);
        var currentSet = new HashSet<string>(currentLockedCategories);
        return !initialSet.SetEquals(currentSet);
    }
    #endregion

    #region Refresh Data
    public void Setting_RefreshData()
    {
        settingNameText.text = GetLocalized("Refresh_Data");
        // A null open playlist counts as not type "2", so the refresh controls are shown.
        bool hasRefreshData = ProfileManager.Instance.openPlaylist?.type != "2";
        // Children 0 to 3 of panel 8 are the refresh controls and child 4 is the alternative shown
        // for type "2" playlists.
        for (int i = 0; i < 4; i++)
        {
            allSettingPanel[8].transform.GetChild(i).gameObject.SetActive(hasRefreshData);
        }
        allSettingPanel[8].transform.GetChild(4).gameObject.SetActive(!hasRefreshData);
        OpenSetting(8);
    }
    /// <summary>
    /// Each refresh method passes a different number to DataFetch for the open playlist: 1 live TV,
    /// 2 movies, 3 series, 0 all.
    /// </summary>
    public void RefreshLiveTv()
    {
        dataFatch.DataFetch(ProfileManager.Instance.openPlaylist, 1);
    }
    public void RefreshMovie()
    {
        dataFatch.DataFetch(ProfileManager.Instance.openPlaylist, 2);
    }
    public void RefreshSeries()
    {
        dataFatch.DataFetch(ProfileManager.Instance.openPlaylist, 3);
    }
    public void RefreshAll()
    {
        dataFatch.DataFetch(ProfileManager.Instance.openPlaylist, 0);
    }
    #endregion

    /*User Consent*/
    public void Setting_UserConsent()
    {
        settingNameText.text = GetLocalized("User_Consent");
        pConsentOffImage.SetActive(UserConsent == 0);
        OpenSetting(9);
    }
    public static int UserConsent
    {
        get => PlayerPrefs.GetInt("UserConsent", 0);  // 0 = Off || 1 = On
        set => PlayerPrefs.SetInt("UserConsent", value);
    }
    /// <summary>
    /// Both directions ask for confirmation first. The preference, the image and the start or stop
    /// of the screenManager service change only when the user confirms.
    /// </summary>
    public void UserConsent_Toggle()
    {
        if (pConsentOffImage.activeInHierarchy)
        {
            screenManager.ShowExitPopup(GetLocalized("User_Consent"), GetLocalized("ToggleOn_Note"),
                GetLocalized("Yes"), GetLocalized("No"),
                () =>
                {
                    pConsentOffImage.SetActive(false);
                    UserConsent = 1;
                    screenManager.StartHGService();
                });
        }
        else if (!pConsentOffImage.activeInHierarchy)
        {
            screenManager.ShowExitPopup(GetLocalized("User_Consent"), GetLocalized("ToggleOff_Note"),
                GetLocalized("Yes"), GetLocalized("No"),
                () =>
            {
                pConsentOffImage.SetActive(true);
                UserConsent = 0;
                screenManager.StopHGService();
            });
        }
    }

    /*HoneyGain Consent*/
    public void Setting_HoneyGainConsent()
    {
        settingNameText.text = GetLocalized("HoneyGain_Consent");
        // This text is assigned directly rather than through GetLocalized. Its link tags carry the
        // ids that a TextMeshPro link handler can match.
        hgConsentText.text = "To continue using \"PRO FEATURES\", please allow web indexing by Honeygain SDK. This SDK will use your IP address and device's available resources to retrieve publicly available online information. Honeygain SDK never asks for storage permissions or accesses your personal information except for your IP address.\n\nPressing Accept indicates that you agree to <link=\"HoneyGainLicense\"><color=#3FA9F5><u>HoneyGain's license</u></color></link> and <link=\"HoneyGainPrivacy\"><color=#3FA9F5><u>privacy policy</u></color></link>.";
        hgConsentOffImage.SetActive(HoneyGainConsent == 0);
        OpenSetting(10);
    }
    public static int HoneyGainConsent
    {
        get => PlayerPrefs.GetInt("HoneyGainConsent", 0);  // 0 = Off || 1 = On
        set => PlayerPrefs.SetInt("HoneyGainConsent", value);
    }
    public void HoneyGainConsent_Toggle()
    {
        // Same confirm-then-apply pattern as UserConsent_Toggle, using a fixed popup title instead
        // of a localized one.
        if (hgConsentOffImage.activeInHierarchy)
        {
            screenManager.ShowExitPopup("HONEYGAIN", GetLocalized("ToggleOn_Note"),
                GetLocalized("Yes"), GetLocalized("No"),
                () =>
                {
                    hgConsentOffImage.SetActive(false);
                    HoneyGainConsent = 1;
                    screenManager.StartHGService();
                });
        }
        else if (!hgConsentOffImage.activeInHierarchy)
        {
            screenManager.ShowExitPopup("HONEYGAIN", GetLocalized("ToggleOff_Note"),
                GetLocalized("Yes"), GetLocalized("No"),
                () =>
                {
                    hgConsentOffImage.SetActive(true);
                    HoneyGainConsent = 0;
                    screenManager.StopHGService();
                });
        }
    }

    /// <summary>
    /// Leaves the version labels unchanged on rebrand builds. Otherwise each non-null label gets
    /// "v" followed by the custom version name.
    /// </summary>
    private void SetVersionText()
    {
        if(screenManager.isReBrand)
        {
            return;
        }
        foreach (var text in versionTexts)
        {
            if (text != null)
                text.text = "v" + AppVersionHelper.GetMyCoustomVersionName();
        }
    }
    /// <summary>
    /// Shows only the panel at the given index and dims every other button to alpha 150. It loops over
    /// allSettingButton.Count and indexes allSettingPanel with the same i, so both lists must stay
    /// paired one-to-one and in the same order.
    /// </summary>
    private void OpenSetting(int index)
    {
        for (int i = 0; i < allSettingButton.Count; i++)
        {
            allSettingPanel[i].SetActive(i == index ? true : false);
            allSettingButton[i].transform.GetChild(1).GetComponent<Image>().color = i == index ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 150);
            allSettingButton[i].transform.GetChild(2).GetComponent<TMP_Text>().color = i == index ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 150);
        }
    }
    /// <summary>
    /// settingNameText is the header written by most Setting_* methods above.
    /// </summary>
    [Header("Top")]
    [SerializeField] private GameObject switchBtnObj;
    [SerializeField] private GameObject logoutBtnObj;
    [SerializeField] private TMP_Text settingNameText;
    /// <summary>
    /// Exactly one of the switch and logout buttons is visible at a time.
    /// </summary>
    public void SetLogoutButtonInSetting(bool showLogout)
    {
        switchBtnObj.SetActive(!showLogout);
        logoutBtnObj.SetActive(showLogout);
    }

    /*Escape Keycode & UI*/
    private void CheckBackCall()
    {
        if (screenManager.settingScreen.activeInHierarchy)
        {
            Button_BackFromSetting();
            return;
        }
    }

    /// <summary>
    /// Empty or whitespace input returns "". A string of digits is read as Unix seconds, so "86400"
    /// is one day after the epoch shown in local time. Anything else goes to DateTimeOffset.Parse.
    /// Out-of-range seconds or unparsable text also return "". Formatting uses the current thread
    /// culture, not the language chosen in settings.
    /// </summary>
    internal static string FormatDate(string input, string format = "dd MMM yyyy")
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return string.Empty;
        }
        if (long.TryParse(input, out long seconds))
        {
            try
            {
                return System.DateTimeOffset.FromUnixTimeSeconds(seconds).ToLocalTime().DateTime.ToString(format);
            }
            catch
            {
                return string.Empty;
            }
        }
        try
        {
            return System.DateTimeOffset.Parse(input).ToLocalTime().DateTime.ToString(format);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Field names become the JSON keys of the change-password request, so renaming them changes
    /// what the server receives.
    /// </summary>
    [System.Serializable]
    private class PasswordData
    {
        public string current_password;
        public string new_password;
    }
}
