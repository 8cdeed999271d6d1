/*
 * Runs the profile screen for the open playlist: it lists the playlist's profiles as pooled
 * buttons, creates, edits and deletes them, guards them with a PIN, and keeps the local database
 * in step with the cloud profile service. Opening a playlist always goes through
 * PlaylistButtonClick. It validates some playlist types against their own server first. A cloud
 * playlist then uploads its local-only profiles, pulls the cloud list into the database and
 * rebuilds the buttons, while any other playlist goes straight to data fetching. Callback-based
 * SDKTest.SendApiRequest calls are wrapped in TaskCompletionSource tasks so the sync steps can be
 * awaited in order. Fields such as openPlaylist, oldProfile, securePin and currentProfileImage
 * carry the edit form's state between button handlers, so the form must be opened through
 * Button_AddProfile or Button_EditProfile before it is submitted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using LibVLCSharp.Shared.MediaPlayerElement;

/// <summary>
/// Scene singleton whose public Button_ methods are the UI entry points; most flows end by calling
/// PlaylistButtonClick again so the list is rebuilt from the database.
/// </summary>
public class ProfileManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so if two instances exist, the last one to wake
    /// is the one other scripts see.
    /// </summary>
    public static ProfileManager Instance { get; private set; }

    [Space(10)]
    [HideInInspector] public PlaylistDataClass openPlaylist;
    /// <summary>
    /// Set when a profile button is used, and also by the local-playlist branch of
    /// PlaylistButtonClick.
    /// </summary>
    [HideInInspector] public ProfileDataClass openProfile;

    [Space(10)]
    [Header("EditProfile")]
    private bool isProfileEdit = false;
    
    /// <summary>
    /// Baseline that EditProfile compares the form against; its profile_id addresses the edit
    /// endpoints and its local_id addresses the database row.
    /// </summary>
    private ProfileDataClass oldProfile;

    [Header("All Profile Panel")]
    [SerializeField] GameObject deleletProfile;
    [SerializeField] GameObject allProfilePanel;
    [SerializeField] ProfileButtonPrefab profilePrefab;
    [SerializeField] RectTransform profilePrefabContent;
    [SerializeField] Transform addProfileButton;
    [SerializeField] GameObject enterPinPanel;
    [SerializeField] TMP_InputField enterPinInput;

    [Space(10)]
    private List<AllProfileData> profileFromCloud = new();

    /// <summary>
    /// Snapshot of every database profile, refreshed after each cloud sync.
    /// </summary>
    List<ProfileDataClass> profileFromDB = new();
    /// <summary>
    /// Profiles of openPlaylist that are shown as buttons; the duplicate-name check on create reads
    /// it.
    /// </summary>
    List<ProfileDataClass> openPlaylistProfile = new();
    List<ProfileDataClass> openLocalPlaylistProfile = new();


    [Space(20)]
    [Header("Profile Create Panel")]
    [SerializeField] GameObject profileCreatePanel;

    [Header("Profile Data")]
    [SerializeField] GameObject profileDataPanel;
    [SerializeField] CanvasGroup profileDataPanelCanvasGroup;
    [SerializeField] TMP_Text headerText;
    [SerializeField] Image profileImage;
    [SerializeField] TMP_InputField nameInput;
    [SerializeField] GameObject secureOnImage;
    [Space]
    private string currentProfileImage = string.Empty;
    /// <summary>
    /// PIN chosen in the form; empty means the profile is unprotected, and a stored pin of "0" is
    /// read as empty.
    /// </summary>
    private string securePin = string.Empty;

    [Header("Set Pin")]
    [SerializeField] GameObject setPinPanel;
    [SerializeField] TMP_InputField pinInput;
    [SerializeField] TMP_InputField confirmPinInput;

    [Header("Profile Images Panel")]
    [SerializeField] GameObject profileImagesPanel;
    /// <summary>
    /// Stays null until GetProfileImageFromApi succeeds, and Button_ShowProfileImage shows the
    /// not-found view while it is null.
    /// </summary>
    private ProfileImageClass allProfileImages;
    [SerializeField] PICategoryPrefab piCategoryPrefab;
    [SerializeField] ScrollRect piCategoryContent;
    [SerializeField] GameObject dataNotFound;


    // other 
    ScreenManager screenManager;
    LocalDB purpleDB;
    DataFetchManager dataFetchManager;
    /// <summary>
    /// Button pool that only grows: entries are reused by index and surplus ones are hidden, never
    /// destroyed.
    /// </summary>
    private readonly List<ProfileButtonPrefab> createdProfileObjPool = new();
    private readonly List<PICategoryPrefab> createdPICategoryObjPool = new();

    /// <summary>
    /// Action to run once the PIN entered in the enter-pin panel matches; it is replaced on each
    /// OpenEnterPinPanel call.
    /// </summary>
    private Action _onSuccessCallback;

    /// <summary>
    /// Instance is set here rather than in Start so that other components can reach it from their
    /// own Start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The other singletons are read in Start, after every Awake has run, so their Instance values
    /// are already set.
    /// </summary>
    void Start()
    {
        screenManager = ScreenManager.Instance;
        purpleDB = LocalDB.Instance;
        dataFetchManager = DataFetchManager.Instance;
        InitProfileScreen();
    }

    void Update()
    {
        // The Escape key, which the back button produces, is only handled when SDKTest reports an
        // Android TV device.
        if (SDKTest.IsAndroidTV() && Input.GetKeyDown(KeyCode.Escape))
        {
            CheckBackCall();
        }
    }

    void ProfileToast(string message)
    {
        ToastMessage.ShowToast(message, 2f);
    }
    /// <summary>
    /// Puts the panels and form into the blank add-profile state: the list is visible, the create
    /// panel is hidden, and the inputs and image are cleared.
    /// </summary>
    void InitProfileScreen()
    {
        allProfilePanel.SetActive(true);
        profileCreatePanel.SetActive(false);

        profileDataPanel.SetActive(true);
        profileDataPanelCanvasGroup.interactable = true;
        headerText.text = SettingManager.GetLocalized("Add_Profile");
        profileImage.enabled = false;
        nameInput.text = "";
        secureOnImage.SetActive(false);

        pinInput.text = "";
        confirmPinInput.text = "";

        profileImagesPanel.SetActive(false);
    }
    #region AllProfile
    /// <summary>
    /// Hides every delete toggle first; the Yes action returns to the playlist screen and rebuilds
    /// its list, and No passes null, so nothing happens.
    /// </summary>
    public void Button_Switchplaylist()
    {
        foreach (ProfileButtonPrefab profileButton in createdProfileObjPool)
        {
            profileButton.deleteButton.SetActive(false);
        }
        screenManager.ShowExitPopup(SettingManager.GetLocalized("Switch_Playlist"), SettingManager.GetLocalized("Switch_Playlist_Note"), SettingManager.GetLocalized("Yes"), SettingManager.GetLocalized("No"),
            () => { 
                screenManager.SetActiveScreen(screenManager.playlistScreen);
                PlaylistManager.Instance.CreatePlaylistObj(false);
            }, null);
    }

    public void Button_DeleteProfile()
    {
        // With no buttons created yet there is nothing to toggle.
        if (createdProfileObjPool.Count <= 0)
        {
            return;
        }
        foreach (ProfileButtonPrefab profileButton in createdProfileObjPool)
        {
            // Flips each button's delete control separately, so a second press hides the controls
            // again.
            profileButton.deleteButton.SetActive(!profileButton.deleteButton.activeSelf);
        }

    }

    /// <summary>
    /// Opens the form for a new profile: it clears the image and PIN state, resets the header and
    /// fields, and slides the create panel in.
    /// </summary>
    public void Button_AddProfile()
    {
        allProfilePanel.SetActive(false);
        isProfileEdit = false;

        currentProfileImage = string.Empty;
        securePin = string.Empty;
        headerText.text = SettingManager.GetLocalized("Add_Profile");
        profileImage.enabled = false;
        nameInput.text = "";
        secureOnImage.SetActive(false);

        profileImagesPanel.SetActive(false);
        profileDataPanel.SetActive(true);
        profileDataPanelCanvasGroup.interactable = true;

        // The panel starts one full screen height below its anchor and tweens to zero over 0.4 s;
        // the position is set before SetActive so the panel never shows in place for a frame.
        float profileCreateHeight = Screen.height;

        RectTransform profileCreatePanelRectTransform = profileCreatePanel.GetComponent<RectTransform>();
        profileCreatePanelRectTransform.anchoredPosition = new Vector2(0f, -profileCreateHeight);
        profileCreatePanel.SetActive(true);
        profileCreatePanelRectTransform.DOAnchorPos(Vector2.zero, .4f).SetEase(Ease.OutCubic);

        // Leaving the list view always drops any delete controls the user had toggled on.
        foreach (ProfileButtonPrefab profileButton in createdProfileObjPool)
        {
            profileButton.deleteButton.SetActive(false);
        }

    }
    /// <summary>
    /// Loads the form from an existing profile and remembers it in oldProfile so EditProfile can
    /// tell what changed.
    /// </summary>
    public void Button_EditProfile(ProfileDataClass profile)
    {
        allProfilePanel.SetActive(false);
        oldProfile = profile;
        currentProfileImage = oldProfile.profile_image;
        // A stored pin of "0" means no PIN, so both securePin and the lock icon start empty and
        // off.
        securePin = (oldProfile.pin == "0") ? string.Empty : oldProfile.pin;

        headerText.text = SettingManager.GetLocalized("Edit_Profile");
        // The image stays hidden until the cache returns a sprite; a null sprite leaves it hidden.
        profileImage.enabled = false;
        if (!string.IsNullOrEmpty(currentProfileImage))
        {
            ImageCacheManager.GetImage(currentProfileImage, (sprite) =>
            {
                if (sprite != null)
                {
                    profileImage.sprite = sprite;
                    profileImage.enabled = true;
                }
            });
        }
        nameInput.text = oldProfile.profile_name;
        secureOnImage.SetActive(!string.IsNullOrEmpty(securePin));

        profileImagesPanel.SetActive(false);
        profileDataPanel.SetActive(true);
        profileDataPanelCanvasGroup.interactable = true;

        float profileCreateHeight = Screen.height;

        RectTransform profileCreatePanelRectTransform = profileCreatePanel.GetComponent<RectTransform>();
        profileCreatePanelRectTransform.anchoredPosition = new Vector2(0f, -profileCreateHeight);
        profileCreatePanel.SetActive(true);
        profileCreatePanelRectTransform.DOAnchorPos(Vector2.zero, .4f).SetEase(Ease.OutCubic);

        // The edit flag is set only after the form is filled, and the profile screen is made
        // active in case the call came from another screen.
        isProfileEdit = true;
        screenManager.SetActiveScreen(screenManager.profileScreen);
    }
      
    /// <summary>
    /// Deletes one profile in the cloud by profile_id and, only on success, removes its database
    /// row by local_id and reloads the list; on failure the row is kept and a toast is shown.
    /// </summary>
    public async void DeleteProfile(ProfileDataClass profile)
    {
        ScreenLoader.IsActive(true);

        // An empty access_token triggers a login first; if that fails the loader is hidden and
        // nothing is deleted.
        if (string.IsNullOrEmpty(SDKTest.GetPurplelogin().data.access_token))
        {
            bool accessTokenObtained = await GetAccessTokenAsync();
            if (!accessTokenObtained)
            {
                Debug.LogError("Failed to retrieve access token.");
                ScreenLoader.IsActive(false);
                ProfileToast(SettingManager.GetLocalized("Something_Wrong"));
                return;
            }
        }
        string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles/delete?profile_id=" + profile.profile_id;
        Debug.Log($"ApiCall: {apiURL}");

        Dictionary<string, string> headers = new()
        {
            { "Content-Type", "application/json" },
            { "Authorization", $"Bearer {SDKTest.GetPurplelogin().data.access_token}" },
        };
        string postData = null;

        SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.DELETE, headers, postData, null, response =>
        {
            Debug.Log(response);
            ScreenLoader.IsActive(false);
            purpleDB.DeleteProfileDB(profile.local_id);
            // Reloading through PlaylistButtonClick resyncs with the cloud and rebuilds the
            // buttons, which also hides the delete controls.
            PlaylistButtonClick(openPlaylist);
            foreach (ProfileButtonPrefab profileButton in createdProfileObjPool)
            {
                profileButton.deleteButton.SetActive(false);

            }
        }, error =>
        {
            Debug.LogError(error);
            ScreenLoader.IsActive(false);
            ProfileToast(SettingManager.GetLocalized("Something_Wrong"));
        }, false);    
    }
    
    /// <summary>
    /// Sends one cloud DELETE for each profile of the given playlist id that the last
    /// GetCloudProfile returned, and does not touch the local database. For example, groups A with
    /// two profiles and B with one, called with A, send two requests.
    /// </summary>
    public async void DeleteAllProfilesFromCloud(string playlistId)
    {
        // Flatten profiles from the cloud
        List<ProfileDataClass> flatList = profileFromCloud
            .SelectMany(apd => apd.profiles)
            .Select(pd => pd.profile)
            .ToList();

        // Matches on playlist_id, which for cloud profiles holds the cloud playlist id.
        List<ProfileDataClass> profiles = flatList.FindAll(p => p.playlist_id == playlistId).ToList();

        if (profiles == null || profiles.Count == 0)
        {
            Debug.Log("No profiles for deletion.");
            return;
        }

        // Ensure access token
        if (string.IsNullOrEmpty(SDKTest.GetPurplelogin().data.access_token))
        {
            bool accessTokenObtained = await GetAccessTokenAsync();
            if (!accessTokenObtained)
            {
                Debug.LogError("Failed to retrieve access token.");
                ProfileToast(SettingManager.GetLocalized("Something_Wrong"));
                return;
            }
        }

        foreach (var profile in profiles)
        {
            // Prepare API URL for deletion
            if (string.IsNullOrEmpty(profile.profile_id))
            {
                Debug.LogWarning("Skipping profile with empty profile_id.");
                continue;
            }

            string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles/delete?profile_id=" + profile.profile_id;
            Debug.Log($"ApiCall: {apiURL}");

            // Send delete request for this profile
            Dictionary<string, string> headers = new()
            {
                { "Content-Type", "application/json" },
                { "Authorization", $"Bearer {SDKTest.GetPurplelogin().data.access_token}" },
            };

            string postData = null;

            // Requests are sent without awaiting them, so the method returns before any reply, and
            // each result is only logged.
            SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.DELETE, headers, postData, null, response =>
            {
                Debug.Log($"Deleted Profile ID: {profile.profile_id} | Response: {response}");
            }, error =>
            {
                Debug.LogError($"Failed to delete Profile ID: {profile.profile_id} | Error: {error}");
            }, false);
        }
    }
    /// <summary>
    /// Holds the profile and the success action for Button_SubmitOnEnterPinPanel, clears the input
    /// and pops the panel open with focus already in the field.
    /// </summary>
    public void OpenEnterPinPanel(ProfileDataClass profile, Action onSuccess)
    {
        profileForPinCheck = profile;
        enterPinInput.text = string.Empty;
        _onSuccessCallback = onSuccess;

        enterPinPanel.SetActive(true);
        // The first child is scaled from zero to full size over 0.25 s with an OutBack ease.
        enterPinPanel.transform.GetChild(0).transform.localScale = Vector3.zero;
        enterPinPanel.transform.GetChild(0).transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBack);

        enterPinInput.Select();
        enterPinInput.ActivateInputField();

        // Puts the input's two child icons into a fixed starting state and masks the text as a
        // password, whatever state the previous use left them in.
        enterPinInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
        enterPinInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        enterPinInput.contentType = TMP_InputField.ContentType.Password;
    }

    /// <summary>
    /// Profile whose PIN the enter-pin panel checks against; it is set by OpenEnterPinPanel.
    /// </summary>
    ProfileDataClass profileForPinCheck;

    public void Button_SubmitOnEnterPinPanel()
    {
        Debug.Log("Submit On EnterPinPanel");
        if (string.IsNullOrWhiteSpace(enterPinInput.text))
        {
            ProfileToast(SettingManager.GetLocalized("Please_Enter_Pin"));
            Debug.Log("pin cannot be empty.");
            return;
        }
        // Exact string comparison with no trimming: a stored "1234" does not match "1234 ". A
        // wrong PIN keeps the panel open.
        if (profileForPinCheck.pin == enterPinInput.text)
        {
            Debug.Log("pin is correct");
            enterPinPanel.SetActive(false);
            _onSuccessCallback?.Invoke();

        }
        else
        {
            ProfileToast(SettingManager.GetLocalized("Please_Enter_Correct_Pin"));
            Debug.Log("Incorrect pin");
            return;
        }
    }
    /// <summary>
    /// Makes the profile current, starts loading data for openPlaylist with -1, saves the profile
    /// id as the last one used, and fetches favourites only when the profile has a user_id.
    /// </summary>
    public void ProfileButtonClick(ProfileDataClass profile)
    {
        openProfile = profile;

        dataFetchManager.DataFetch(openPlaylist,-1);
        SDKTest.SaveLastProfile(openProfile.profile_id);

        if (!string.IsNullOrEmpty(openProfile.user_id))
        {
            FavHisManager.Instance.GetFavorite(openProfile.profile_id, () => {
                Debug.Log("Get Favorite Success");
                
            }, (error) =>
            {
                Debug.LogError("Get Favorite Error: " + error);
            });
        }
    }

    /// <summary>
    /// Central reload for a playlist, and the callback that create, edit, delete and back all
    /// finish with. Validation failure leaves the previous openPlaylist in place and shows a toast.
    /// </summary>
    public async void PlaylistButtonClick(PlaylistDataClass playlist)
    {
        ScreenLoader.IsActive(true);
        bool playlistValidate = await ValidatePlaylist(playlist);
        if (!playlistValidate)
        {
            Debug.Log("Playlist Validation fail");
            ScreenLoader.IsActive(false);
            ProfileToast(SettingManager.GetLocalized("Something_Wrong"));
            Debug.Log("Something went wrong please try again later!");
            return;
        }
        openPlaylist = playlist;
        SDKTest.SaveLastPlaylist(openPlaylist.local_id.ToString());

        // The cloud path needs a login, a playlist with both id and user_id, and no
        // activateDeviceCode; anything else is treated as a local playlist.
        if (SDKTest.HasPurpleLogin() && !string.IsNullOrEmpty(openPlaylist.id) && !string.IsNullOrEmpty(openPlaylist.user_id) && string.IsNullOrEmpty(openPlaylist.activateDeviceCode))
        {
            Debug.Log($"Open Cloud Playlist");
            ScreenLoader.IsActive(true);
            // Local-only profiles are uploaded before the fetch so that the fetched cloud list
            // already includes them, and the database is read again afterwards because the sync
            // has changed it.
            List<ProfileDataClass> localProfile = purpleDB.GetAllProfileDB().FindAll(p => p.playlist_id == openPlaylist.id).ToList();
            await SendLocalProfileInCloudFromDB(localProfile);
            await GetCloudProfile();
            profileFromDB = purpleDB.GetAllProfileDB();
            openPlaylistProfile = profileFromDB.FindAll(p => p.playlist_id == openPlaylist.id).ToList();

            // The delete toggle is only offered when the playlist has at least one profile.
            deleletProfile.SetActive(openPlaylistProfile.Count != 0);

            // Reuses pool entries by index and creates new ones only when the pool is short. For
            // example, 3 profiles with a pool of 5 fill entries 0 to 2, and the next loop hides 3
            // and 4.
            for (int i = 0; i < openPlaylistProfile.Count; i++)
            {
                if (i >= createdProfileObjPool.Count)
                {
                    ProfileButtonPrefab createdObj = Instantiate(profilePrefab, profilePrefabContent);
                    createdProfileObjPool.Add(createdObj);
                }
                ProfileButtonPrefab profileButton = createdProfileObjPool[i];
                profileButton.profileData = openPlaylistProfile[i];

                profileButton.SetValue();
                profileButton.deleteButton.SetActive(false);
                profileButton.gameObject.SetActive(true);

            }

            for (int i = openPlaylistProfile.Count; i < createdProfileObjPool.Count; i++)
            {
                createdProfileObjPool[i].gameObject.SetActive(false);
            }

            // The add button is moved after the profile buttons and hidden once the playlist has 5
            // or more profiles.
            addProfileButton.SetAsLastSibling();
            addProfileButton.gameObject.SetActive(openPlaylistProfile.Count < 5);

            // Forces a layout rebuild so the content size matches the buttons that were just shown
            // or hidden.
            screenManager.SetContent_ForceRebuild(profilePrefabContent);

            profileCreatePanel.SetActive(false);
            allProfilePanel.SetActive(true);
            screenManager.SetActiveScreen(screenManager.profileScreen);
            ScreenLoader.IsActive(false);
        }
        else
        {
            // A local playlist skips the profile screen: profiles are matched on local_id as a
            // string, the first match becomes openProfile, and data fetching starts at once.
            Debug.Log($"Open Local Playlist");
            openLocalPlaylistProfile = purpleDB.GetAllProfileDB().FindAll(p => p.playlist_id == openPlaylist.local_id.ToString()).ToList();
            openProfile = openLocalPlaylistProfile.Find(p => p.playlist_id == openPlaylist.local_id.ToString());
            dataFetchManager.DataFetch(openPlaylist, -1);
            FavHisManager.Instance.favoriteFromDB = purpleDB.GetAllFavoritesDB().FindAll(f => f.profile_id == openProfile.playlist_id).ToList();
        }
    }

    /// <summary>
    /// Only types "1", "4" and "5" are checked against their server; any other type, such as "2",
    /// passes without a request.
    /// </summary>
    async Task<bool> ValidatePlaylist(PlaylistDataClass playlist)
    {
        if ((playlist.type == "1" || playlist.type=="4" || playlist.type=="5"))
        {
            bool result = await ValidateXstreamAsync(playlist);
            if (!result)
            {
                Debug.LogError("Xstream Validation fail");
            }
            return result;
        }
        return true;
    }
    /// <summary>
    /// Uploads, one at a time, every given profile that has no profile_id, and overwrites each row
    /// with the server's copy. A failed upload is logged and the profile stays local-only, so it is
    /// tried again on the next cloud open.
    /// </summary>
    async Task SendLocalProfileInCloudFromDB(List<ProfileDataClass> openPlaylistProfiles)
    {
        List<ProfileDataClass> LocalProfileThatInDBButNotInCloud = 
            openPlaylistProfiles.Where(local => string.IsNullOrEmpty(local.profile_id)).ToList();

        Debug.Log($"Local Profile Still In DB But Not In Cloud: {LocalProfileThatInDBButNotInCloud.Count}");
        if (LocalProfileThatInDBButNotInCloud.Count == 0)
            return;

        // Ensure accessToken
        if (string.IsNullOrEmpty(SDKTest.GetPurplelogin().data.access_token))
        {
            bool accessTokenObtained = await GetAccessTokenAsync();
            if (!accessTokenObtained)
            {
                Debug.LogError("Failed to retrieve access token.");
                return;
            }
        }

        foreach (var profile in LocalProfileThatInDBButNotInCloud)
        {
            try
            {
                ProfileDataClass response = await UploadProfileToCloud(profile.playlist_id, profile.profile_name, profile.pin, profile.profile_image);
                purpleDB.UpdateWholeProfileDB(profile.local_id, response);
                Debug.Log("Synced and updated local profile with cloud ID: " + response.profile_id);
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to sync profile: " + profile.profile_name + " | Error: " + ex.Message);
            }
        }
    }
    #region Async Functions
    /// <summary>
    /// Turns Get_accessToken's callback into a task that completes with true or false; it never
    /// faults.
    /// </summary>
    Task<bool> GetAccessTokenAsync()
    {
        var tcs = new TaskCompletionSource<bool>();

        Get_accessToken(result =>
        {
            tcs.SetResult(result);
        });

        return tcs.Task;
    }
    /// <summary>
    /// POSTs a new profile and completes with the deserialised server reply. An error callback or
    /// an unreadable reply faults the task, which surfaces as an exception at the await.
    /// </summary>
    Task<ProfileDataClass> UploadProfileToCloud(string playlistId, string profileName, string securePin, string profileImage)
    {
        var tcs = new TaskCompletionSource<ProfileDataClass>();

        string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles";
        Debug.Log($"ApiCall: {apiURL}");

        // Prepare the JSON body
        string jsonBody = $"{{\"playlist_id\":\"{playlistId}\",\"profile_name\":\"{profileName}\",\"pin\":\"{securePin}\",\"parental_pin\":\"\",\"profile_image\":\"{profileImage}\"}}";

        SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.POST, new Dictionary<string, string>
        {
            { "Content-Type", "application/json" },
            { "Authorization", "Bearer " + SDKTest.GetPurplelogin().data.access_token }
        }, jsonBody, null, response =>
        {
            try
            {
                ProfileDataClass profileDataClass = JsonConvert.DeserializeObject<ProfileDataClass>(response);
                tcs.SetResult(profileDataClass);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
        }, error =>
        {
            tcs.SetException(new Exception(error));
        }, false);

        return tcs.Task;
    }
    /// <summary>
    /// Fetches all cloud profiles and merges them into the database in three passes: add the
    /// cloud-only ones, delete the rows with an _id the cloud no longer has, and overwrite the rows
    /// whose image, name or pin differ. It does nothing without a login.
    /// </summary>
    private async Task GetCloudProfile()
    {
        if (SDKTest.HasPurpleLogin())
        {
            string response = null;
            // Validate
            if (string.IsNullOrEmpty(SDKTest.GetPurplelogin().data.access_token))
            {
                bool accessTokenObtained = await GetAccessTokenAsync();
                if (!accessTokenObtained)
                {
                    Debug.LogError("Failed to retrieve access token.");
                    return;
                }
            }

            string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles";
            Debug.Log($"ApiCall: {apiURL}");

            var tcs = new TaskCompletionSource<string>();

            SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.GET, new Dictionary<string, string>
            {
                { "Authorization", "Bearer " + SDKTest.GetPurplelogin().data.access_token }
            }, null, null, response => tcs.SetResult(response), error => tcs.SetException(new Exception(error)), true);

            try
            {
                response = await tcs.Task;
            }
            catch (Exception ex)
            {
                // An expired token is refreshed and the whole method runs again, fetch and merge
                // included; any other error ends the sync without touching the database.
                if (ex.Message.Contains("Token has expired"))
                {
                    bool accessTokenObtained = await GetAccessTokenAsync();
                    if (!accessTokenObtained)
                    {
                        Debug.LogError("Failed to retrieve access token.");
                        return;
                    }

                    // Retry the API call with the refreshed token
                    await GetCloudProfile();
                    return;
                }
                else
                {
                    Debug.LogError("GetCloudProfileAsync failed: " + ex.Message);
                    return;
                }
            }

            try
            {
                profileFromCloud.Clear();
                // The reply is a JSON object keyed by playlist id, each value a list of
                // ProfileData wrappers. For example, keys "p1" and "p2" give two AllProfileData
                // entries.
                profileFromCloud = JObject.Parse(response)
                        .Properties()
                        .Select(p => new AllProfileData
                        {
                            playlistId = p.Name,
                            profiles = p.Value.ToObject<List<ProfileData>>()
                        })
                        .ToList();

                List<ProfileDataClass> flatList = profileFromCloud
                    .SelectMany(apd => apd.profiles)
                    .Select(pd => pd.profile)
                    .ToList();

                Debug.Log($"Get {flatList.Count} Profile From Cloud(Api-Call)");

                // A cloud profile is new when no database row has the same _id; the database is
                // read again for each cloud profile.
                List<ProfileDataClass> notInDB = flatList
                    .Where(cp => !purpleDB.GetAllProfileDB().Any(lp => lp._id == cp._id))
                    .ToList();

                Debug.Log($"Cloud Profiles That Not In DB: {notInDB.Count}");
                foreach (var profile in notInDB)
                {
                    try
                    {
                        purpleDB.AddProfileDB(profile);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Error syncing profile: " + ex.Message);
                    }
                }

                await Task.Delay(200);
                // Only rows with a non-empty _id are considered, so profiles that exist only
                // locally survive even though the cloud list lacks them.
                List<ProfileDataClass> notInCloudButInDB = purpleDB.GetAllProfileDB().Where(cp => !string.IsNullOrEmpty(cp._id)).Where(lp => !flatList.Any(cp => lp._id == cp._id)).ToList();
                Debug.Log($"Cloud Profile That Not In Cloud But Still In DB: {notInCloudButInDB.Count}");
                foreach (var profile in notInCloudButInDB)
                {

                    try
                    {
                        purpleDB.DeleteProfileDB(profile.local_id);

                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Error syncing profile: " + ex.Message);
                    }

                }
                 
                await Task.Delay(200);
                // The cloud copy wins: any difference in image, name or pin replaces the whole
                // local row, while local_id stays the key.
                foreach (var clPro in flatList)
                {
                    // Find matching local profile in DB
                    var localPro = purpleDB.GetAllProfileDB().Find(p => p._id == clPro._id);
                    if (localPro != null)
                    {
                        // Compare fields that can change in cloud
                        if (clPro.profile_image != localPro.profile_image ||
                            clPro.profile_name != localPro.profile_name ||
                            clPro.pin != localPro.pin)
                        {
                            purpleDB.UpdateWholeProfileDB(localPro.local_id, clPro);
                            Debug.Log($"Update Profile: {localPro._id}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error processing cloud profile response: " + ex.Message);
            }
        }
    }
    #endregion
    #endregion

  

    /// <summary>
    /// Logs in to the cloud service with the saved user's user_id, then stores the returned
    /// access_token in the saved login. If the reply has no access_token the stored token becomes
    /// null, yet the callback still gets true.
    /// </summary>
    private void Get_accessToken(Action<bool> callback = null)
    {
        PurpleLoginDataClass purpleLogin = SDKTest.GetPurplelogin();

        string apiURL = screenManager.endPointData.endpoint.cloud + "/login";
        Debug.Log($"ApiCall: {apiURL}");

        Dictionary<string, string> headers = new()
        {
            { "Content-Type", "application/json" }
        };
        string postData = $"{{\"username\":\"{purpleLogin.data.user.user_id}\",\"password\":\"YOUR_MEDIA_SERVICE_PASSWORD\"}}";

        SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.POST, headers, postData, null, response =>
        {
            JObject json = JObject.Parse(response);
            purpleLogin.data.access_token = json["access_token"]?.ToString();
            SDKTest.SavePurpleLogin(purpleLogin);
            callback?.Invoke(true);

        }, error =>
        {
            Debug.LogError(error);
            callback?.Invoke(false);
        }, true);
    }

    /// <summary>
    /// Toggles protection: with no PIN set it opens the set-pin panel with masked inputs, and with
    /// a PIN set it clears the PIN at once. Both PIN inputs are emptied either way.
    /// </summary>
    public void Button_SecureProfile()
    {
        if (!secureOnImage.activeSelf)
        {
            setPinPanel.SetActive(true);

            pinInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
            pinInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
            pinInput.contentType = TMP_InputField.ContentType.Password;

            confirmPinInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
            confirmPinInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
            confirmPinInput.contentType = TMP_InputField.ContentType.Password;

        }
        else if (secureOnImage.activeSelf)
        {
            securePin = string.Empty;
            secureOnImage.SetActive(false);
        }
        pinInput.text = string.Empty;
        confirmPinInput.text = string.Empty;


    }

    /// <summary>
    /// Requires a name, and on create only rejects a name already used in openPlaylistProfile by
    /// exact, case-sensitive match; edits skip the duplicate check.
    /// </summary>
    public void Button_SubmitOnCreateProfile()
    {
        if (string.IsNullOrEmpty(nameInput.text))
        {
            ProfileToast(SettingManager.GetLocalized("Please_Enter_Name"));
            return;

        }
        if (openPlaylistProfile.Exists(pro => pro.profile_name == nameInput.text.ToString()) && !isProfileEdit)
        {
            ProfileToast(SettingManager.GetLocalized("Profile_Unique"));

            return;

        }
        if (!isProfileEdit)
        {
            CreateProfile();
        }
        else if (isProfileEdit)
        {
            EditProfile();
        }
    }

    /// <summary>
    /// Creates the profile in the cloud when a token exists and stores the server's copy. A request
    /// error or a missing token stores a local copy without profile_id, which
    /// SendLocalProfileInCloudFromDB uploads on the next cloud open.
    /// </summary>
    void CreateProfile()
    {
        ScreenLoader.IsActive(true);
        if (!string.IsNullOrEmpty(SDKTest.GetPurplelogin().data.access_token))
        {
            string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles";
            Debug.Log($"ApiCall: {apiURL}");

            Dictionary<string, string> headers = new()
            {
                { "Content-Type", "application/json" },
                { "Authorization", $"Bearer {SDKTest.GetPurplelogin().data.access_token}" },
            };
            // JsonConvert.ToString adds the quotes and escapes the name, so a name such as He said
            // "hi" becomes "He said \"hi\"" inside the body.
            string postData = $"{{\"playlist_id\":\"{openPlaylist.id}\",\"profile_name\":{JsonConvert.ToString(nameInput.text)},\"pin\":\"{securePin}\",\"parental_pin\":\"\",\"profile_image\":\"{currentProfileImage}\"}}";

            SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.POST, headers, postData, null, response =>
            {
                Debug.Log(response);
                ProfileDataClass profileData = JsonConvert.DeserializeObject<ProfileDataClass>(response);
                purpleDB.AddProfileDB(profileData);
                Debug.Log("SaveProfile in Local And Cloud");
                profileCreatePanel.SetActive(false);
                allProfilePanel.SetActive(true);
                ScreenLoader.IsActive(false);
                PlaylistButtonClick(openPlaylist);

            }, error =>
            {
                Debug.LogError(error);

                var newProfile = new ProfileDataClass
                {
                    playlist_id = openPlaylist.id,
                    profile_name = nameInput.text,
                    pin = securePin,
                    parental_pin = "",
                    profile_image = currentProfileImage
                };
                purpleDB.AddProfileDB(newProfile);
                Debug.Log("Save Profile in Local");
                profileCreatePanel.SetActive(false);
                allProfilePanel.SetActive(true);
                ScreenLoader.IsActive(false);
                PlaylistButtonClick(openPlaylist);
            }, false);
        }
        else
        {
            Debug.Log("access_token not available");
            var newProfile = new ProfileDataClass
            {
                playlist_id = openPlaylist.id,
                profile_name = nameInput.text,
                pin = securePin,
                parental_pin = "",
                profile_image = currentProfileImage
            };
            purpleDB.AddProfileDB(newProfile);
            Debug.Log("Save Profile in Local");
            profileCreatePanel.SetActive(false);
            allProfilePanel.SetActive(true);
            ScreenLoader.IsActive(false);
            PlaylistButtonClick(openPlaylist);
        }
    }

    #region EditProfile

    /// <summary>
    /// Sends one PUT per changed field, in the order image, name, pin, and each one is awaited; the
    /// first failure skips the rest. The finally block runs even after the catch returns, so the
    /// panel always closes and the list reloads.
    /// </summary>
    private async void EditProfile()
    {
        bool imageChanged = oldProfile.profile_image != currentProfileImage;
        bool nameChanged = oldProfile.profile_name != nameInput.text;
        // Applies the same "0" rule as Button_EditProfile: a stored "0" with an empty securePin
        // counts as unchanged, so pinChanged is false.
        string oldPin = (oldProfile.pin == "0") ? string.Empty : oldProfile.pin;
        bool pinChanged = oldPin != securePin;

        // If nothing changed, just update UI
        if (!imageChanged && !nameChanged && !pinChanged)
        {
            Debug.Log("No changes detected. Nothing to update.");
            profileCreatePanel.SetActive(false);
            allProfilePanel.SetActive(true);
            PlaylistButtonClick(openPlaylist);
            return;
        }

        ScreenLoader.IsActive(true);

        try
        {
            // Edit Image API
            if (imageChanged)
            {
                await CallEditImageAPI();
            }

            // Edit Name API
            if (nameChanged)
            {
                await CallEditNameAPI();
            }

            // Edit Pin API
            if (pinChanged)
            {
                await CallEditPinAPI();
            }

            Debug.Log("All profile changes completed.");
        }
        catch (Exception ex)
        {
            Debug.LogError($"Error while saving profile changes: {ex}");
            ScreenLoader.IsActive(false);
            return;
        }
        finally
        {
            ScreenLoader.IsActive(false);
            profileCreatePanel.SetActive(false);
            allProfilePanel.SetActive(true);
            PlaylistButtonClick(openPlaylist);
        }
    }

    /// <summary>
    /// Image change goes to a per-profile endpoint carrying only the new image URL.
    /// </summary>
    private Task CallEditImageAPI()
    {
        string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles/" + oldProfile.profile_id + "/change_profile_image";
        Debug.Log($"ApiCall: {apiURL}");

        string jsonBody = "{\"new_profile_image\":\"" + currentProfileImage + "\"}";
        return SendProfileApiRequest(apiURL, jsonBody);
    }

    /// <summary>
    /// Rename sends the playlist id, profile id and current image along with the escaped name.
    /// </summary>
    private Task CallEditNameAPI()
    {
        string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles/rename";
        Debug.Log($"ApiCall: {apiURL}");

        string jsonBody = "{" +
                          $"\"playlist_id\":\"{openPlaylist.id}\"," +
                          $"\"profile_id\":\"{oldProfile.profile_id}\"," +
                          $"\"profile_name\":{JsonConvert.ToString(nameInput.text)}," +
                          $"\"profile_image\":\"{currentProfileImage}\"" +
                          "}";
        return SendProfileApiRequest(apiURL, jsonBody);
    }

    /// <summary>
    /// PIN change sends securePin, which is empty when the PIN was removed.
    /// </summary>
    private Task CallEditPinAPI()
    {
        string apiURL = screenManager.endPointData.endpoint.cloud + "/profiles/" + oldProfile.profile_id + "/change_pin";
        Debug.Log($"ApiCall: {apiURL}");

        string jsonBody = "{\"new_pin\":\"" + securePin + "\"}";
        return SendProfileApiRequest(apiURL, jsonBody);
    }

    /// <summary>
    /// With a token it PUTs the body and updates the matching database field according to which
    /// success text the reply contains; a success reply with other text resolves without changing
    /// the database. Without a token it updates the database straight away, choosing the field from
    /// the URL, checked in the order image, rename, pin.
    /// </summary>
    private Task SendProfileApiRequest(string apiURL, string jsonBody)
    {
        var tcs = new TaskCompletionSource<bool>();

        if (!string.IsNullOrEmpty(SDKTest.GetPurplelogin().data.access_token))
        {
            var headers = new Dictionary<string, string>
        {
            { "Content-Type", "application/json" },
            { "Authorization", $"Bearer {SDKTest.GetPurplelogin().data.access_token}" }
        };

            SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.PUT, headers, jsonBody, null, response =>
            {
                Debug.Log("API success: " + response);

                // Update local DB depending on the API
                if (response.Contains("Profile Image changed successfully"))
                {
                    purpleDB.UpdateProfileDB(oldProfile.local_id, null, currentProfileImage, null);
                }
                else if (response.Contains("Profile renamed successfully"))
                {
                    purpleDB.UpdateProfileDB(oldProfile.local_id, null, null, nameInput.text);
                }
                else if (response.Contains("PIN changed successfully"))
                {
                    purpleDB.UpdateProfileDB(oldProfile.local_id, securePin, null, null);
                }

                tcs.SetResult(true);
            }, error =>
            {
                Debug.LogError("API error: " + error);
                // The failure faults the task, so EditProfile's catch stops any later edit calls.
                tcs.SetException(new Exception(error));
            }, false);
        }
        else
        {
            Debug.Log("access_token not available");
            // Fallback: update DB directly
            if (apiURL.Contains("change_profile_image"))
                purpleDB.UpdateProfileDB(oldProfile.local_id, null, currentProfileImage, null);
            else if (apiURL.Contains("rename"))
                purpleDB.UpdateProfileDB(oldProfile.local_id, null, null, nameInput.text);
            else if (apiURL.Contains("change_pin"))
                purpleDB.UpdateProfileDB(oldProfile.local_id, securePin, null, null);

            tcs.SetResult(true);
        }

        return tcs.Task;
    }

    #endregion

    /// <summary>
    /// Both entries must be non-empty, exactly 4 characters after trimming and equal. The length
    /// check uses the trimmed text, but the untrimmed text is what gets stored, and digits are not
    /// enforced here.
    /// </summary>
    public void Button_SubmitOnSetPin()
    {
        if (string.IsNullOrEmpty(pinInput.text.ToString()))
        {
            ProfileToast(SettingManager.GetLocalized("Please_Enter_Pin"));
            return;
        }
        if (pinInput.text.Trim().Length != 4)
        {
            ProfileToast(SettingManager.GetLocalized("Pin_Length_4"));
            return;
        }
        if (string.IsNullOrEmpty(confirmPinInput.text.ToString()))
        {
            ProfileToast(SettingManager.GetLocalized("Please_ReEnter_Pin"));
            return;
        }
        if (confirmPinInput.text.Trim().Length != 4)
        {
            ProfileToast(SettingManager.GetLocalized("Pin_Length_4"));
            return;
        }
        if (pinInput.text != confirmPinInput.text)
        {
            ProfileToast(SettingManager.GetLocalized("Pin_Not_Matched"));
            return;
        }
        securePin = pinInput.text.ToString();
        secureOnImage.SetActive(true);
        setPinPanel.SetActive(false);
    }

    /// <summary>
    /// Cancelling always leaves the profile unprotected and closes the panel.
    /// </summary>
    public void Button_CancelOnSetpin()
    {
        securePin = string.Empty;
        secureOnImage.SetActive(false);
        setPinPanel.SetActive(false);
    }

    /// <summary>
    /// Stores the chosen URL at once and sets the sprite only when the cache returns one; the form
    /// becomes interactive again as the picker closes.
    /// </summary>
    public void Button_PIButton(PIDataClass pIData)
    {
        currentProfileImage = pIData.imageUrl;

        ImageCacheManager.GetImage(pIData.imageUrl, (sprite) =>
        {
            if (sprite != null)
            {
                profileImage.sprite = sprite;
                profileImage.enabled = true;
            }
        });

        profileImagesPanel.SetActive(false);
        profileDataPanelCanvasGroup.interactable = true;
    }

    #region ProfileImages
    /// <summary>
    /// Fetches the avatar catalogue once; a null avtar_url becomes an empty URL, and after a
    /// failure the next call tries again because the field is still null.
    /// </summary>
    public void GetProfileImageFromApi()
    {
        string apiURL = screenManager.endPointData.endpoint.avtar_url ?? "";

        if (allProfileImages == null)
        {
            Debug.Log("ApiURL:=> " + apiURL);
            SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.GET, null, null, null, response =>
            {
                Debug.Log("Get All Profile Image Successfully");
                allProfileImages = JsonUtility.FromJson<ProfileImageClass>(response);
            }, error =>
            {
                Debug.LogError(error);
                allProfileImages = null;
            }, false);
        }
    }
    /// <summary>
    /// Builds the category list when the catalogue is loaded, or else opens the panel with only the
    /// not-found view; either way the form underneath is made non-interactive.
    /// </summary>
    public void Button_ShowProfileImage()
    {
        if (allProfileImages != null)
        {
            dataNotFound.SetActive(false);
            CreatePICategoryObj();
        }
        else if (allProfileImages == null)
        {
            dataNotFound.SetActive(true);
            profileImagesPanel.SetActive(true);
            profileDataPanelCanvasGroup.interactable = false;

        }
    }
    /// <summary>
    /// Fills pool entries in order for each category whose name does not contain "Animated",
    /// counting used entries in shown. For example, categories A, Animated X and B use two entries.
    /// </summary>
    private void CreatePICategoryObj()
    {
        int shown = 0;
        for (int i = 0; i < allProfileImages.categories.Count; i++)
        {
            if (!allProfileImages.categories[i].name.Contains("Animated"))
            {
                if (shown >= createdPICategoryObjPool.Count)
                {
                    PICategoryPrefab createdObj = Instantiate(piCategoryPrefab, piCategoryContent.content);
                    createdPICategoryObjPool.Add(createdObj);
                }
                PICategoryPrefab piCategory = createdPICategoryObjPool[shown++];

                piCategory.profileImageList = allProfileImages.categories[i];
                piCategory.piCategoryName.text = allProfileImages.categories[i].name;
                piCategory.CreateProfileImageButtons();
                piCategory.gameObject.SetActive(true);
            }
        }

        for (int i = allProfileImages.categories.Count; i < createdPICategoryObjPool.Count; i++)
        {
            createdPICategoryObjPool[i].gameObject.SetActive(false);
        }
        // A layout rebuild runs before the panel opens so the scroll content matches the
        // categories just filled.
        screenManager.SetContent_ForceRebuild(piCategoryContent.content);
        profileImagesPanel.SetActive(true);
        profileDataPanelCanvasGroup.interactable = false;
    }

    /// <summary>
    /// Decides what Back does from the panels that are active. From the profile list it forgets the
    /// last playlist and returns to the playlists. In the form it closes the image picker or the
    /// PIN panel first, and otherwise reloads the list, which discards the unsaved form.
    /// </summary>
    public void CheckBackCall()
    {
        if (screenManager.profileScreen.activeInHierarchy)
        {
            if (allProfilePanel.activeInHierarchy && !profileCreatePanel.activeInHierarchy)
            {
                SDKTest.RemoveLastPlaylist();
                PlaylistManager.Instance.CreatePlaylistObj(false);
            }
            else if (!allProfilePanel.activeInHierarchy && profileCreatePanel.activeInHierarchy)
            {
                if (profileImagesPanel.activeInHierarchy)
                {
                    profileImagesPanel.SetActive(false);
                    profileDataPanelCanvasGroup.interactable = true;
                }
                else if (setPinPanel.activeInHierarchy)
                {
                    setPinPanel.SetActive(false);
                }
                else
                {
                    PlaylistButtonClick(openPlaylist);
                }

            }
        }
    }

    /// <summary>
    /// Tries a GET with the credentials URL-escaped in the query, and only if that fails, a POST
    /// with them as form fields; the log shows the endpoint without the credentials.
    /// </summary>
    async Task<bool> ValidateXstreamAsync(PlaylistDataClass playlist)
    {
        Debug.Log("Validating Xstream...");
        string xstreamApi = playlist.dns + "/player_api.php?username=" + Uri.EscapeDataString(playlist.username) + "&password=" + Uri.EscapeDataString(playlist.password);
        Debug.Log($"ApiCall: {playlist.dns}/player_api.php");
        bool getResult = await PostOrGetLoginApiCall(xstreamApi, SDKTest.RequestType.GET);
        if(getResult) return getResult;
        else
        {
            WWWForm form = new();
            form.AddField("username", playlist.username);
            form.AddField("password", playlist.password);

            string xstreamApi2 = playlist.dns + "/player_api.php";
            Debug.Log($"ApiCall: {xstreamApi2}");
            return await PostOrGetLoginApiCall(xstreamApi2, SDKTest.RequestType.POST, form);
        }
    }
    /// <summary>
    /// Resolves true or false and never faults; TrySetResult ignores any second callback.
    /// </summary>
    static Task<bool> PostOrGetLoginApiCall(string url, SDKTest.RequestType type, WWWForm formData = null)
    {
        var tcs = new TaskCompletionSource<bool>();

        SDKTest.SendApiRequest(url, type, null, null, formData, response =>
        {
            tcs.TrySetResult(ParseXstreamApiResponse(response));

        }, error =>
        {
            Debug.LogError("XstreamValidation_Error: " + error);
            tcs.TrySetResult(false);

        }, true);
        return tcs.Task;
    }
    /// <summary>
    /// Accepts only a reply whose user_info has auth equal to 1 and status exactly "Active"; an
    /// unreadable reply returns false.
    /// </summary>
    static bool ParseXstreamApiResponse(string json)
    {
        Debug.Log("json_For_ValidateXstream ==> " + json);

        try
        {
            UserInfoRoot user = JsonUtility.FromJson<UserInfoRoot>(json);
            return user != null && user.user_info != null &&
                   user.user_info.auth == 1 && user.user_info.status == "Active";
        }
        catch (Exception e) { Debug.Log("false: "+e); }
        return false;
    }
    /// <summary>
    /// POSTs the credentials as form fields to the auth endpoint and resolves true when the reply's
    /// JSON carries an auth_token; the token value itself is not kept.
    /// </summary>
    Task<bool> ValidateM3uAsync(PlaylistDataClass playlist)
    {
        var tcs = new TaskCompletionSource<bool>();

        WWWForm form = new();
        form.AddField("username", playlist.username);
        form.AddField("password", playlist.password);

        string m3uApi = playlist.dns + "/play/b2c/v1/auth";
        Debug.Log($"ApiCall: {m3uApi}");


        SDKTest.SendApiRequest(m3uApi, SDKTest.RequestType.POST, null, null, form, response =>
        {
            try
            {
                string apiToken = JObject.Parse(response)["auth_token"].ToString();

                tcs.TrySetResult(true);
            }
            catch (Exception)
            {
                // A reply without a token fails as the error path does.
                tcs.TrySetResult(false);
            }

        }, error => tcs.TrySetResult(false)
        , true);
        return tcs.Task;
    }
    #endregion

}
