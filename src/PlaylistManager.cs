/*
 * Builds and maintains the playlist screen. It reloads playlists from the local database, first
 * reconciling them with the signed-in cloud account and with the activation-code and mac-key
 * panels, and then either resumes the last playlist or profile or lays the list out as pooled
 * buttons. CreatePlaylistObj is the single entry point for redrawing. Edit, Delete, SendToCloud,
 * logout and switch all change the database or server and then call it again. The top
 * Send/Edit/Delete buttons only toggle per-row controls on the pooled buttons. Shared state is
 * playlistFromDB, the button pool, and the syncActivate/syncMacKey flags that the sync coroutines
 * set and the rebuild reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = Pref.CustomPlayerPrefs;

/// <summary>
/// Scene singleton. The other manager singletons are cached in Start, so the public methods that
/// use screenManager, purpleDB or allLoginManager need Start to have run first, or they fail on a
/// null reference.
/// </summary>
public class PlaylistManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if more than one instance is ever awake, the last one to run Awake is
    /// the one other code reaches.
    /// </summary>
    public static PlaylistManager Instance { get; private set; }

    [Header("Re-Brand Component")]
    [SerializeField] private GameObject backButtonOnPlaylistScreen;
    /// <summary>
    /// Swapped to screenManager.reBrandAppLogo during a rebuild when the app is rebranded and at
    /// least one playlist exists.
    /// </summary>
    [SerializeField] private Image playlistScreenLogo;

    [Header("Top Buttons")]
    [SerializeField] private GameObject syncToCloudButton;
    [SerializeField] private GameObject editButton;
    [SerializeField] private GameObject deleteButton;


    [Header("Playlist Instantiate")]
    [SerializeField] private PlaylistButtonPrefab playlistPrefab;
    [SerializeField] private RectTransform playlistPrefabContent;
    [SerializeField] private Transform addPlaylistButton;
    [SerializeField] private GameObject devicesButton;

    /// <summary>
    /// Filled by GetCloudPlaylist from the last successful cloud response. It is cleared at the
    /// start of every fetch.
    /// </summary>
    private List<PlaylistDataClass> playlistFromCloud = new List<PlaylistDataClass>();
    /// <summary>
    /// The list the screen currently shows. Each rebuild clears it in place and then replaces it
    /// with a new list read from the database, so a reference kept from an earlier rebuild ends up
    /// empty rather than updated.
    /// </summary>
    public List<PlaylistDataClass> playlistFromDB { get; private set; } = new List<PlaylistDataClass>();
    /// <summary>
    /// Pool of row buttons. It only grows; after a rebuild, entry i shows playlistFromDB[i], and
    /// entries past the list's length are hidden.
    /// </summary>
    private readonly List<PlaylistButtonPrefab> createdPlaylistobjPool = new List<PlaylistButtonPrefab>();

    /// <summary>
    /// True when no stored login existed at Start. It is used once, on the first empty start, to
    /// show the login screen, and then set to false.
    /// </summary>
    private bool showPurple;

    private ScreenManager screenManager;
    private LocalDB purpleDB;
    private AllLoginManager allLoginManager;

    /// <summary>
    /// Set by the sync coroutines whenever a device-bound playlist was deleted or rewritten in the
    /// database. The rebuild checks them to decide whether to start over.
    /// </summary>
    private bool syncActivate;
    private bool syncMacKey;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        screenManager = ScreenManager.Instance;
        purpleDB = LocalDB.Instance;
        allLoginManager = AllLoginManager.Instance;
        // Read before any rebuild runs. A login saved later does not change it.
        showPurple = !SDKTest.HasPurpleLogin();
    }

    void Update()
    {
        // On Android TV the back key arrives as Escape. CheckBackCall only reacts if the playlist
        // screen is showing.
        if (SDKTest.IsAndroidTV() && (Input.GetKeyDown(KeyCode.Escape)))
        {
            CheckBackCall();
        }
    }

    private void PlaylistToast(string message)
    {
        ToastMessage.ShowToast(message, 2);
    }

    //send to cloud
    public void Button_SendToCloud()
    {
        // A playlist counts as local when it has neither a cloud id nor an activation device code.
        // Device-bound playlists fall into neither list.
        List<PlaylistDataClass> localplaylists = playlistFromDB.FindAll(p =>
                                string.IsNullOrEmpty(p.id) && string.IsNullOrEmpty(p.activateDeviceCode)).ToList();

        // Cloud playlists are those with an id but no device code. Only these count toward the
        // limit checked below.
        List<PlaylistDataClass> cloudplaylists = playlistFromDB.FindAll(p =>
                                !string.IsNullOrEmpty(p.id) && string.IsNullOrEmpty(p.activateDeviceCode)).ToList();

        Debug.Log(("localPlaylist: ") + localplaylists.Count);
        Debug.Log(("cloudPlaylist: ") + cloudplaylists.Count);

        // The empty-local check comes first. With 0 local playlists the user gets the "no local
        // playlist" toast even when the cloud is full. With, say, 2 local and 5 cloud playlists,
        // the limit toast is shown and every row control is hidden.
        if (localplaylists.Count <= 0)
        {
            SetPlaylistButtonStates(false, false, false);
            PlaylistToast(SettingManager.GetLocalized("No_local_playlist_found"));
            Debug.Log("No local playlist found");
            return;
        }
        else if (cloudplaylists.Count >= 5)
        {
            PlaylistToast(SettingManager.GetLocalized("Maximum_5_Playlists_Can_Be_Added_To_Cloud"));
            Debug.Log("Maximum 5 playlists can be added to cloud");
            SetPlaylistButtonStates(false, false, false);

            return;
        }
        else
        {
            // Acts as a toggle. A row whose send button is already visible is hidden on the next
            // press. Only local rows can show it, and the edit and delete controls are always
            // hidden here.
            foreach (var playlistButton in createdPlaylistobjPool)
            {
                // The activeSelf check must read the state before SetActive below changes it.
                // Reordering these lines would break the toggle.
                bool showSendToCloud = !playlistButton.sendToCloudButton.activeSelf
                && string.IsNullOrEmpty(playlistButton.playlistData.id)
                && string.IsNullOrEmpty(playlistButton.playlistData.activateDeviceCode);
                playlistButton.sendToCloudButton.SetActive(showSendToCloud);
                playlistButton.editButton.SetActive(false);
                playlistButton.deleteButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Forces the same visibility on all three row controls of every pooled button, including
    /// hidden pooled rows.
    /// </summary>
    private void SetPlaylistButtonStates(bool send, bool edit, bool delete)
    {
        foreach (var playlistButton in createdPlaylistobjPool)
        {
            playlistButton.sendToCloudButton.SetActive(send);
            playlistButton.editButton.SetActive(edit);
            playlistButton.deleteButton.SetActive(delete);
        }
    }

    public void Button_Edit()
    {
        if (createdPlaylistobjPool.Count <= 0)
            return;

        foreach (var playlistButton in createdPlaylistobjPool)
        {
            // Same toggle pattern as send-to-cloud. Rows bound to a device code never get an edit
            // control.
            bool showEdit = !playlistButton.editButton.activeSelf && string.IsNullOrEmpty(playlistButton.playlistData.activateDeviceCode);
            playlistButton.sendToCloudButton.SetActive(false);
            playlistButton.editButton.SetActive(showEdit);
            playlistButton.deleteButton.SetActive(false);
        }
    }

    public void Button_Delete()
    {
        if (createdPlaylistobjPool.Count <= 0)
            return;

        foreach (var playlistButton in createdPlaylistobjPool)
        {
            // Same toggle pattern. Device-bound rows never get a delete control, so they can only
            // be removed by the panel sync below.
            bool showDelete = !playlistButton.deleteButton.activeSelf && string.IsNullOrEmpty(playlistButton.playlistData.activateDeviceCode);
            playlistButton.sendToCloudButton.SetActive(false);
            playlistButton.editButton.SetActive(false);
            playlistButton.deleteButton.SetActive(showDelete);
        }
    }

    public void Button_AddPlaylist()
    {
        // Opens the login choices. When rebranded, it immediately continues with the stored
        // rebrand code instead of waiting for the user to pick an option.
        screenManager.SetActiveScreen(screenManager.allLoginsScreen);
        allLoginManager.backCheck = AllLoginManager.fromForBack.fromAddPlaylist;
        if (screenManager.isReBrand)
            AllLoginManager.Instance.ProcessWithReBrandCodeAsync(screenManager.reBrandCodeData);
    }

    public void Button_SwitchPlaylist()
    {
        // A cloud playlist (non-empty id) means a profile is open, so the prompt offers a profile
        // switch. Confirming passes isPlaylist = false. For a local playlist it passes true and
        // offers a playlist switch.
        bool isOpenPlaylistCloud = !string.IsNullOrEmpty(ProfileManager.Instance.openPlaylist.id);
        string switchHeading = isOpenPlaylistCloud ? SettingManager.GetLocalized("Switch_Profile") : SettingManager.GetLocalized("Switch_Playlist");
        string switchNote = isOpenPlaylistCloud ? SettingManager.GetLocalized("Switch_Profile_Note") : SettingManager.GetLocalized("Switch_Playlist_Note");
        screenManager.ShowExitPopup(switchHeading, switchNote, SettingManager.GetLocalized("Yes"), SettingManager.GetLocalized("No"), () => Switch_Playlist_Profile(!isOpenPlaylistCloud), null);
    }

    /// <summary>
    /// Clears the remembered last playlist so the next start does not resume it. A profile switch
    /// also clears the last profile and reopens the profile list of the same playlist. A playlist
    /// switch returns to the playlist screen and rebuilds it.
    /// </summary>
    private void Switch_Playlist_Profile(bool isPlaylist = false)
    {
        Debug.Log("Switch");
        SDKTest.RemoveLastPlaylist();
        if (!isPlaylist)
            SDKTest.RemoveLastProfile();

        // Shows the loader and stops playback before changing screens. The dashboard is reset
        // after the new screen is active.
        ScreenLoader.IsActive(true);
        DeshBoardManager.Instance.Pause_Play_BackPlayer(0);
        DetailManager.Instance.BackFromDetailSceen(true);
        screenManager.SetActiveScreen(isPlaylist
            ? screenManager.playlistScreen
            : screenManager.profileScreen);
        DeshBoardManager.Instance.ResetDeshBoard();

        if (isPlaylist)
            CreatePlaylistObj();
        else
            ProfileManager.Instance.PlaylistButtonClick(ProfileManager.Instance.openPlaylist);
    }

    public void Button_LogoutPlaylist()
    {
        // On confirm it stops playback and closes details. It deletes the open playlist from the
        // database only when it is not device-bound, then rebuilds. A device-bound playlist
        // therefore reappears in the list.
        screenManager.ShowExitPopup(SettingManager.GetLocalized("Logout"), SettingManager.GetLocalized("Logout_Not"), SettingManager.GetLocalized("Yes"), SettingManager.GetLocalized("No"), () =>
                       {
                           ScreenLoader.IsActive(true);
                           DeshBoardManager.Instance.Pause_Play_BackPlayer(0);
                           DetailManager.Instance.BackFromDetailSceen(true);
                           DeshBoardManager.Instance.ResetDeshBoard();

                           if (string.IsNullOrEmpty(ProfileManager.Instance.openPlaylist.activateDeviceCode))
                               purpleDB.DeletePlaylistDB(ProfileManager.Instance.openPlaylist.local_id);

                           CreatePlaylistObj();
                       }, null);
    }

    /// <summary>
    /// Creates or updates a playlist on the cloud account and mirrors the result into the local
    /// database. It needs a stored login for the bearer token, and it always ends by rebuilding the
    /// list on success.
    /// </summary>
    public void SendToCloud(PlaylistDataClass playlistData)
    {
        ScreenLoader.IsActive(true);

        string apiCall = screenManager.endPointData.endpoint.login + "/api/add-playlists";
        Debug.Log("ApiCall: " + apiCall);

        WWWForm wwwform = new WWWForm();
        // playlist_id is sent only when the playlist already has a cloud id other than "0";
        // otherwise the request carries no playlist_id.
        if (!string.IsNullOrEmpty(playlistData.id) && playlistData.id != "0")
            wwwform.AddField("playlist_id", playlistData.id);
        wwwform.AddField("playlist_name", playlistData.playlist_name);
        wwwform.AddField("type", playlistData.type);

        string type = playlistData.type;
        // For types "1", "4" and "5", credentials are sent only when username, password and dns
        // are all non-empty. If any one is missing, none of the three is sent.
        if (type =="1" || type== "4" || type== "5")
        {
            if (!string.IsNullOrEmpty(playlistData.username) && !string.IsNullOrEmpty(playlistData.password) && !string.IsNullOrEmpty(playlistData.dns))
            {
                wwwform.AddField("username", playlistData.username);
                wwwform.AddField("password", playlistData.password);
                wwwform.AddField("dns", playlistData.dns);
            }
        }
        // Only type "2" sends m3u_url here.
        if (playlistData.type == "2")
        {
            if (!string.IsNullOrEmpty(playlistData.m3u_url))
                wwwform.AddField("m3u_url", playlistData.m3u_url);
        }

        if (playlistData.type == "5")
        {
            wwwform.AddField("reseller_code", playlistData.reseller_code);
        }

        // The token comes from the stored login, so this call requires SDKTest.HasPurpleLogin to
        // be true.
        SDKTest.SendApiRequest(apiCall, SDKTest.RequestType.POST, new Dictionary<string, string>() {
            { "Authorization", "Bearer " + SDKTest.GetPurplelogin().data.token } }, null, wwwform, (response) =>
            {
                Debug.Log("Playlist added successfully: " + response);
                // The success response must be JSON with a "data" object. It is parsed before the
                // message check, so a response without "data" throws inside this callback.
                JObject parsedJson = JObject.Parse(response);
                string dataJson = parsedJson["data"].ToString();
                PlaylistDataClass playlistObj = JsonConvert.DeserializeObject<PlaylistDataClass>(dataJson);
                // The local auth_token is copied onto the server's copy before it is saved, so the
                // stored token survives the round trip.
                playlistObj.auth_token = playlistData.auth_token;

                if (response.Contains("Playlist added successfully"))
                {
                    // Only when the server reports an add, the profile linked to this playlist's
                    // local_id is removed from the database.
                    ProfileDataClass profileObj = purpleDB.GetAllProfileDB().Find(p => p.playlist_id == playlistData.local_id.ToString());
                    if (profileObj != null)
                    {
                        purpleDB.DeleteProfileDB(profileObj.local_id);
                        Debug.Log("Remove Demo Profile of Local Playlist");
                    }
                }

                // A playlist with local_id 0 is inserted only if no stored playlist has the same
                // name. A known local_id is updated in place. In any other case the database is
                // left unchanged. Example: local_id 0 with an existing name "Home" saves nothing,
                // but the list is still rebuilt.
                if (playlistData.local_id == 0 && purpleDB.ExistsPlaylistCountDB(playlistData.playlist_name) == 0)
                {
                    purpleDB.AddPlaylistDB(playlistObj, false);
                    Debug.Log("Playlist Added In Cloud and DB: " + playlistObj.id);
                }
                else if (playlistData.local_id != 0 && purpleDB.PlaylistExistsDB(playlistData.local_id))
                {
                    purpleDB.UpdatePlaylistDB(playlistData.local_id, playlistObj);
                    Debug.Log("Playlist Updated In Cloud and DB: " + playlistObj.id);

                    // Decides whether cached content is stale by comparing the submitted values
                    // with allLoginManager.playlistForEdit. For types "1"/"4" a change of dns,
                    // username or password counts; for type "2" an m3u_url change counts. If
                    // playlistForEdit is null, ?. yields null, which differs from any set value,
                    // so re-download is triggered.
                    bool needsReDownload =
                        ((playlistData.type == "1" || playlistData.type == "4") &&
                            (allLoginManager.playlistForEdit?.dns != playlistData.dns ||
                             allLoginManager.playlistForEdit?.username != playlistData.username ||
                             allLoginManager.playlistForEdit?.password != playlistData.password)) ||
                        (playlistData.type == "2" &&
                            allLoginManager.playlistForEdit?.m3u_url != playlistData.m3u_url);

                    if (needsReDownload)
                    {
                        // Removes all cached live, movie and series categories and content for
                        // this local_id, and clears the fetched mark, so the content is downloaded
                        // again on next open.
                        purpleDB.DeleteCategoryDB(playlistData.local_id.ToString(), "live");
                        purpleDB.DeleteCategoryDB(playlistData.local_id.ToString(), "movie");
                        purpleDB.DeleteCategoryDB(playlistData.local_id.ToString(), "series");
                        purpleDB.DeleteLiveContentDB(playlistData.local_id.ToString());
                        purpleDB.DeleteMovieContentDB(playlistData.local_id.ToString());
                        purpleDB.DeleteSeriesContentDB(playlistData.local_id.ToString());

                        Debug.Log("Delete Playlist Old Category/Content Data");

                        if (DataFetchManager.Instance.IsDataFatched(playlistData.local_id.ToString()))
                            DataFetchManager.Instance.RemoveDataFatchedPlaylistID(playlistData.local_id.ToString());
                        
                        // Favorites are cleared for every profile whose playlist_id equals the
                        // playlist's cloud id, because the content they point to was just deleted.
                        List<ProfileDataClass> activeProfiles = purpleDB.GetAllProfileDB().FindAll(
                                                                        pro => pro.playlist_id == playlistData.id).ToList();

                        foreach (var profile in activeProfiles)
                            purpleDB.DeleteFavoritesByProfileId(profile.profile_id);
                    }
                }
                // Hides the loader before the rebuild, which shows it again straight away.
                ScreenLoader.IsActive(false);
                CreatePlaylistObj();

            }, (error) =>
            {
                // On failure nothing is written to the database and the list is not rebuilt.
                Debug.LogError("Error: " + error);
                PlaylistToast(SettingManager.GetLocalized("Something_Wrong"));
                ScreenLoader.IsActive(false);
            }, false);
    }

    /// <summary>
    /// Opens the login form that matches the playlist type, pre-filled for editing. Any other type
    /// value switches to the login screen with no form selected.
    /// </summary>
    public void Edit(PlaylistDataClass playlist)
    {
        screenManager.SetActiveScreen(screenManager.allLoginsScreen);
        switch (playlist.type)
        {
            case ("1"):
                Debug.Log("Edit Xstream");
                allLoginManager.Button_LoginOptionWithPlaylist(1, playlist);
                break;
            case ("2"):
                Debug.Log("Edit M3U");
                allLoginManager.Button_LoginOptionWithPlaylist(2, playlist);
                break;
            case ("4"):
                Debug.Log("Edit Onestream");
                allLoginManager.Button_LoginOptionWithPlaylist(4, playlist);
                break;
            case ("5"):
                Debug.Log("Edit Login With Code");
                allLoginManager.Button_LoginOptionWithPlaylist(5, playlist);
                break;
        }
    }

    public void Delete(PlaylistDataClass pData)
    {
        ScreenLoader.IsActive(true);

        // The server delete runs only for playlists with a cloud id while a login is stored. If
        // the request fails, the local row and its profiles stay, and only the loader is hidden.
        if (!string.IsNullOrEmpty(pData.id) && SDKTest.HasPurpleLogin())
        {
            Debug.Log("Cloud Delete");

            string apiCall = screenManager.endPointData.endpoint.login + "/api/delete-playlist?playlist_id=" + pData.id;
            Debug.Log("ApiCall: " + apiCall);

            SDKTest.SendApiRequest(apiCall, SDKTest.RequestType.DELETE, new Dictionary<string, string>() {
                { "Authorization", "Bearer " + SDKTest.GetPurplelogin().data.token } }, null, null, (response) =>
                {
                    Debug.Log("Success: " + response);
                    // On success, profiles for the cloud id are removed first, then the local row,
                    // and then the list is redrawn.
                    ProfileManager.Instance.DeleteAllProfilesFromCloud(pData.id);
                    PlaylistToast(SettingManager.GetLocalized("Playlist_Deleted_Successfully"));
                    purpleDB.DeletePlaylistDB(pData.local_id);
                    CreatePlaylistObj();
                }, (error) =>
                {
                    Debug.LogError("Error: " + error);
                    ScreenLoader.IsActive(false);
                }, false);
        }
        else
        {
            // Playlists without a cloud id, or any playlist while logged out, are removed only
            // from the local database.
            Debug.Log("Local Delete");
            PlaylistToast(SettingManager.GetLocalized("Playlist_Deleted_Successfully"));
            purpleDB.DeletePlaylistDB(pData.local_id);
            CreatePlaylistObj();
        }
    }

    /// <summary>
    /// Entry point for every redraw. inStart = true is used at launch and enables the login
    /// re-check, the first-run screen choice and resuming the last playlist or profile.
    /// </summary>
    public void CreatePlaylistObj(bool inStart = false)
    {
        StartCoroutine(CreateObjCoroutine(inStart));
    }

    private IEnumerator CreateObjCoroutine(bool inStart = false)
    {
        ScreenLoader.IsActive(true);
        // Runs first because it may delete the stored login, which changes which branch below
        // runs.
        yield return StartCoroutine(VerifyPurpleLogin(inStart));
        playlistFromDB.Clear();

        // When logged in, the cloud list is merged into the database before it is read, so the
        // screen shows the reconciled rows.
        if (SDKTest.HasPurpleLogin())
        {
            yield return StartCoroutine(GetCloudPlaylist());
            playlistFromDB = purpleDB.GetAllPlaylistsDB();
        }
        else
        {
            // When logged out, 0 keeps only purely local playlists (no id and no user_id) plus
            // device-bound ones, and 1 keeps every stored row. Any other value leaves the list
            // empty, because it was cleared above.
            switch (SettingManager.KeepCloudPlaylistAsLocal)
            {
                case 0:
                    playlistFromDB = purpleDB.GetAllPlaylistsDB().Where(
                                                p => (string.IsNullOrEmpty(p.id) && string.IsNullOrEmpty(p.user_id)) ||
                                                !string.IsNullOrEmpty(p.activateDeviceCode)).ToList();
                    break;
                case 1:
                    playlistFromDB = purpleDB.GetAllPlaylistsDB();
                    break;
            }
        }

        // Every pooled row is hidden up front. Rows are re-shown only if the list is laid out
        // below, which does not happen when a sync restarts the rebuild or a resume opens
        // something else.
        foreach (var playlistButton in createdPlaylistobjPool)
            playlistButton.gameObject.SetActive(false);

        syncToCloudButton.SetActive(playlistFromDB.Count != 0 && SDKTest.HasPurpleLogin());
        editButton.SetActive(playlistFromDB.Count != 0);
        deleteButton.SetActive(playlistFromDB.Count != 0);

        // With nothing to show: a rebranded app goes straight to rebrand-code login. At launch,
        // the first run without a stored login goes to the login screen once, and later launches
        // go to the login choices. A redraw outside launch stays on the playlist screen, where
        // only the add button remains.
        if (playlistFromDB.Count == 0)
        {
            Debug.Log("No Playlist Available");
            if (screenManager.isReBrand)
            {
                AllLoginManager.Instance.ProcessWithReBrandCodeAsync(screenManager.reBrandCodeData);
            }
            else
            {
                if (showPurple & inStart)
                {
                    screenManager.SetActiveScreen(screenManager.purpleLogInScreen);
                    showPurple = false;
                }
                else if (!showPurple & inStart)
                    screenManager.SetActiveScreen(screenManager.allLoginsScreen);
                else
                    screenManager.SetActiveScreen(screenManager.playlistScreen);
            }

        }
        else
        {
            Debug.Log("Available Playlist: " + playlistFromDB.Count);

            // Activation-code playlists are device-bound rows whose code differs from this
            // device's ID. Rows whose code equals the device ID are treated as mac-key playlists
            // further down.
            List<PlaylistDataClass> activatePlaylists = playlistFromDB.Where(p => !string.IsNullOrEmpty(p.activateDeviceCode)
                                                                                    && p.activateDeviceCode != allLoginManager.deviceID).ToList();
            if (activatePlaylists.Count > 0)
            {
                Debug.Log("activate Playlists: " + activatePlaylists.Count);
                Debug.Log("Sync Activate Playlist With Panel");

                // Reset before the loop. Each SyncActivatePlaylist may set it. The calls run one
                // after another, because each yield return waits for one request before starting
                // the next.
                syncActivate = false;
                foreach (var activatePlaylist in activatePlaylists)
                {
                    yield return StartCoroutine(SyncActivatePlaylist(activatePlaylist)); //get playlist from pannel for activatecode
                }

                // If any playlist was deleted or rewritten, the whole rebuild starts again in a
                // new coroutine and this one stops. The new run shows and hides the loader itself.
                if (syncActivate)
                {
                    Debug.Log("Activate Playlist Synced With Panel");
                    CreatePlaylistObj(inStart);
                    yield break;
                }
                else
                    Debug.Log("No Change From Panle in Activate Playlist");
            }


            // Mac-key playlists are handled the same way, after the activation-code rows. A
            // restart from either group re-runs both syncs.
            List<PlaylistDataClass> macKeyPlaylists = playlistFromDB.Where(p => !string.IsNullOrEmpty(p.activateDeviceCode)
                                                                                && p.activateDeviceCode == allLoginManager.deviceID).ToList();
            if (macKeyPlaylists.Count > 0)
            {
                Debug.Log("macKey Playlists: " + macKeyPlaylists.Count);
                Debug.Log("Sync MacKey Playlist With Panel");

                syncMacKey = false;
                foreach (var macKeyPlaylist in macKeyPlaylists)
                {
                    yield return StartCoroutine(SyncMacKeyPlaylist(macKeyPlaylist));
                }

                if (syncMacKey)
                {
                    Debug.Log("MacKey Playlist Synced With Panel");
                    CreatePlaylistObj(inStart);
                    yield break;
                }
                else
                    Debug.Log("No Change From Panle in MacKey Playlist");
            }


            // At launch, a successful resume opens the remembered playlist or profile and returns
            // without laying out the list or hiding the loader.
            if (inStart && TryResumeLastPlaylist())
                yield break;

            if (screenManager.isReBrand)
                playlistScreenLogo.sprite = screenManager.reBrandAppLogo;

            // Reuses pooled rows by index and instantiates only when the list outgrows the pool.
            // Example: with 3 playlists and 5 pooled rows, rows 0 to 2 are refilled and 3 to 4
            // stay hidden. With 7 playlists, 2 new rows are created.
            for (int i = 0; i < playlistFromDB.Count; i++)
            {
                PlaylistButtonPrefab playlistButton;

                if (i >= createdPlaylistobjPool.Count)
                {
                    playlistButton = Instantiate(playlistPrefab, playlistPrefabContent);
                    createdPlaylistobjPool.Add(playlistButton);
                }
                else
                    playlistButton = createdPlaylistobjPool[i];

                playlistButton.playlistData = playlistFromDB[i];
                playlistButton.SetValue();
                playlistButton.gameObject.SetActive(true);
                // Sibling order must follow list order, because reused rows may sit anywhere in
                // the hierarchy.
                playlistButton.transform.SetSiblingIndex(i);
            }

            for (int i = playlistFromDB.Count; i < createdPlaylistobjPool.Count; i++)
            {
                createdPlaylistobjPool[i].gameObject.SetActive(false);
            }

            addPlaylistButton.SetAsLastSibling();

            // Forces the layout to rebuild and then waits 0.3 seconds before the screen is shown.
            screenManager.SetContent_ForceRebuild(playlistPrefabContent);

            yield return new WaitForSeconds(.3f);


            screenManager.SetActiveScreen(screenManager.playlistScreen);
        }

        ScreenLoader.IsActive(false);
    }

    /// <summary>
    /// Finds the remembered playlist by comparing local_id as a string. A local playlist (no cloud
    /// id) is opened directly. A cloud playlist is opened only through the remembered profile,
    /// which must belong to it. It returns false when either lookup fails.
    /// </summary>
    private bool TryResumeLastPlaylist()
    {
        PlaylistDataClass existsPlaylist =
            playlistFromDB.Find(p =>
                p.local_id.ToString() == SDKTest.GetLastPlaylist());
        if (existsPlaylist == null)
            return false;

        if (string.IsNullOrEmpty(existsPlaylist.id))
        {
            Debug.Log("Open Last Playlist");
            ProfileManager.Instance.PlaylistButtonClick(existsPlaylist);
            return true;
        }

        ProfileDataClass existsProfile =
            purpleDB.GetAllProfileDB().Find(pr =>
                pr.playlist_id == existsPlaylist.id &&
                pr.profile_id == SDKTest.GetLastProfile());

        if (existsProfile != null)
        {
            // openPlaylist is set before the profile is opened, so the profile flow runs against
            // this playlist.
            ProfileManager.Instance.openPlaylist = existsPlaylist;
            Debug.Log("Open Last Profile");
            ProfileManager.Instance.ProfileButtonClick(existsProfile);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs only at launch with a stored login, re-posting the stored email and password. Any
    /// response counts as success. Of the errors, only the inactive-account and unregistered-email
    /// messages count as failure, so other errors keep the login. On failure the stored login is
    /// deleted, so the rest of the rebuild follows the logged-out path.
    /// </summary>
    private IEnumerator VerifyPurpleLogin(bool inAppStart)
    {
        if (inAppStart && SDKTest.HasPurpleLogin())
        {
            Debug.Log("Check Purple Login");
            bool loginCompleted = false;
            bool loginSuccess = false;

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("email", SDKTest.GetPurplelogin().data.user.email);
            wwwForm.AddField("password", SDKTest.GetPurplePassword());

            string apiCall = screenManager.endPointData.endpoint.login + "/api/login";
            Debug.Log("ApiCall: " + apiCall);

            SDKTest.SendApiRequest(apiCall, SDKTest.RequestType.POST, null, null, wwwForm,
                (response) =>
                {
                    Debug.Log("Login Response received");
                    loginSuccess = true;
                    loginCompleted = true;
                },
                (error) =>
                {
                    Debug.LogError("❌ Purple Login Failed: " + error);
                    loginSuccess = !(error.Contains("Your account is inactive") || 
                        error.Contains("Email not registered"));

                    loginCompleted = true;
                }, false);

            // Suspends the coroutine until either callback sets loginCompleted.
            yield return new WaitUntil(() => loginCompleted);

            if (!loginSuccess)
                SDKTest.DeletePurpleLogin();
        }
    }

    /// <summary>
    /// Mirrors the account's cloud playlists into the database. Stored rows with a cloud id and no
    /// device code that the response no longer lists are deleted. Listed rows whose name, dns,
    /// username or password changed are rewritten and their cached content purged. Listed ids that
    /// are not stored are added. On error the database is left unchanged.
    /// </summary>
    private IEnumerator GetCloudPlaylist()
    {
        playlistFromCloud.Clear();
        bool responseDone = false;
        string apiCall = screenManager.endPointData.endpoint.login + "/api/get-playlists";
        Debug.Log("ApiCall: " + apiCall);

        SDKTest.SendApiRequest(apiCall, SDKTest.RequestType.GET, new Dictionary<string, string>() {
            { "Authorization", "Bearer " + SDKTest.GetPurplelogin().data.token } }, null, null, cloudResponse =>
            {
                // Parsed with JsonUtility into PlaylistDataArryaClass. Its data list is used both
                // for playlistFromCloud and for every comparison below.
                PlaylistDataArryaClass cloudData = JsonUtility.FromJson<PlaylistDataArryaClass>(cloudResponse);
                playlistFromCloud.AddRange(cloudData.data);
                Debug.Log($"Get {cloudData.data.Count} Playlist From Cloud(Api-Call)");

                // Example: stored cloud ids A and B with a response of A and C. B is deleted here,
                // A is checked for changes, and C is added at the end.
                List<PlaylistDataClass> cloudPlaylistRemove = purpleDB.GetAllPlaylistsDB()
                    .Where(p => !string.IsNullOrEmpty(p.id) && string.IsNullOrEmpty(p.activateDeviceCode))
                    .ToList()
                    .Where(local => !cloudData.data.Any(cloud => local.id == cloud.id)).ToList();

                Debug.Log("Cloud Playlist That Remove From Cloud: " + cloudPlaylistRemove.Count);

                if (cloudPlaylistRemove.Count > 0)
                {
                    foreach (var pRemove in cloudPlaylistRemove)
                        purpleDB.DeletePlaylistDB(pRemove.local_id);
                }

                foreach (var clPl in cloudData.data)
                {
                    // The database is read again for each cloud entry, so lookups see the
                    // deletions made just above.
                    PlaylistDataClass existsPlaylist = purpleDB.GetAllPlaylistsDB().Find(p => p.id == clPl.id);
                    if (existsPlaylist != null)
                    {
                        if (clPl.playlist_name != existsPlaylist.playlist_name || clPl.dns != existsPlaylist.dns ||
                            clPl.username != existsPlaylist.username || clPl.password != existsPlaylist.password)
                        {

                            // Type "4" rows keep their locally stored auth_token when the cloud
                            // copy replaces them.
                            if (clPl.type == "4")
                                clPl.auth_token = existsPlaylist.auth_token;

                            purpleDB.UpdatePlaylistDB(existsPlaylist.local_id, clPl);
                            purpleDB.DeleteCategoryDB(existsPlaylist.local_id.ToString(), "live");
                            purpleDB.DeleteCategoryDB(existsPlaylist.local_id.ToString(), "movie");
                            purpleDB.DeleteCategoryDB(existsPlaylist.local_id.ToString(), "series");
                            purpleDB.DeleteLiveContentDB(existsPlaylist.local_id.ToString());
                            purpleDB.DeleteMovieContentDB(existsPlaylist.local_id.ToString());
                            purpleDB.DeleteSeriesContentDB(existsPlaylist.local_id.ToString());
                            Debug.Log("update Playlist: " + existsPlaylist.id);
                        }
                    }
                }

                // Reads the database after the updates. Any id still missing locally is inserted
                // without the extra flag that AddPlaylistDB takes.
                List<PlaylistDataClass> cloudPlaylistAdd = cloudData.data.Where(cloud => !purpleDB.GetAllPlaylistsDB().Any(local => local.id == cloud.id)).ToList(); ;

                Debug.Log("Cloud Playlist That Not in DB: " + cloudPlaylistAdd.Count);

                if (cloudPlaylistAdd.Count > 0)
                {
                    foreach (var pAdd in cloudPlaylistAdd)
                        purpleDB.AddPlaylistDB(pAdd, false);
                }

                responseDone = true;

            }, err =>
            {
                Debug.LogError(err);
                responseDone = true;
            }, false);

        // Polls once per frame until a callback marks the request done, which keeps
        // CreateObjCoroutine waiting on it.
        while (!responseDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Checks one activation-code playlist against the panel by posting its device code; a null
    /// endpoint becomes an empty URL. syncActivate is set when the database row is deleted or
    /// rewritten, which tells the rebuild to start over.
    /// </summary>
    private IEnumerator SyncActivatePlaylist(PlaylistDataClass activatePlaylist)
    {
        bool responseDone = false;
        string apiCall = screenManager.endPointData.endpoint.playlist ?? "";
        Debug.Log("ApiCall: " + apiCall);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("device_code", activatePlaylist.activateDeviceCode.ToString());

        SDKTest.SendApiRequest(apiCall, SDKTest.RequestType.POST, null, null, wwwForm, (response) =>
        {
            Debug.Log("playlistByDevice_PostResponse: " + response);
            // Success is recognized by the message text. Any other text shows an authentication
            // toast and leaves the row unchanged.
            if (response.Contains("Get Playlist successfully"))
            {
                PlaylistResponse playlistResponse = JsonUtility.FromJson<PlaylistResponse>(response);

                List<PlaylistDataClass> playlists = new List<PlaylistDataClass>();

                // Null playlist entries in the panel's data are skipped before matching by cloud
                // id.
                for (int i = 0; i < playlistResponse.data.Count; i++)
                {
                    var p = playlistResponse.data[i].playlist;
                    if (p != null)
                        playlists.Add(p);
                }

                PlaylistDataClass apiPlaylist = playlists.Find(p => p.id == activatePlaylist.id);

                // The panel no longer lists this playlist, so its local row is deleted.
                if (apiPlaylist == null)
                {
                    syncActivate = true;
                    Debug.Log("playlist not Exists");

                    purpleDB.DeletePlaylistDB(activatePlaylist.local_id);
                    Debug.Log($"Delete Playlist That Remove from Panel side: {activatePlaylist.playlist_name}");
                }
                else
                {
                    Debug.Log("playlist Exists");
                    // If the panel copy differs, cached categories and content are purged and the
                    // row is overwritten with panel values.
                    bool isEdited = IsPlaylistEdited(activatePlaylist, apiPlaylist);

                    if (isEdited)
                    {
                        syncActivate = true;
                        Debug.Log("playlist Edited");
                        //delete old 
                        purpleDB.DeleteCategoryDB(activatePlaylist.local_id.ToString(), "live");
                        purpleDB.DeleteCategoryDB(activatePlaylist.local_id.ToString(), "movie");
                        purpleDB.DeleteCategoryDB(activatePlaylist.local_id.ToString(), "series");
                        purpleDB.DeleteLiveContentDB(activatePlaylist.local_id.ToString());
                        purpleDB.DeleteMovieContentDB(activatePlaylist.local_id.ToString());
                        purpleDB.DeleteSeriesContentDB(activatePlaylist.local_id.ToString());

                        //update new playlist data with existing keycode
                        PlaylistDataClass p = new PlaylistDataClass
                        {
                            id = apiPlaylist.id,
                            user_id = apiPlaylist.user_id,
                            playlist_name = apiPlaylist.playlist_name,
                            type = apiPlaylist.type,
                            dns = apiPlaylist.dns,
                            username = apiPlaylist.username,
                            password = apiPlaylist.password,
                            reseller_code = apiPlaylist.reseller_code,
                            m3u_url = apiPlaylist.m3u_url,
                            epg = apiPlaylist.epg,
                            auth_token = apiPlaylist.auth_token,
                            activateDeviceCode = activatePlaylist.activateDeviceCode
                        };
                        purpleDB.UpdatePlaylistDB(activatePlaylist.local_id, p);
                    }
                    else
                        Debug.Log("playlist not Edited");

                }
            }
            else
            {
                Debug.LogError("playlistByDevice_PostError: " + response);
                ScreenLoader.IsActive(false);
                PlaylistToast(SettingManager.GetLocalized("Authentication_Failed"));
            }

            responseDone = true;
        }, err =>
        {
            Debug.LogError("playlistByDevice_PostError: " + err);
            ScreenLoader.IsActive(false);

            // Inactive, unknown or expired codes delete every row in the current list that shares
            // this device code, not only the playlist being checked. Other errors change nothing.
            if (err.Contains("Code is Inactive") ||
            err.Contains("Code not found") ||
            err.Contains("Code is Expired"))
            {
                syncActivate = true;
                Debug.Log("Code is Inactive:- Remove Activate Playlist");
                // Filters playlistFromDB as read at the start of this rebuild, so the rows found
                // are the ones loaded from the database then.
                foreach (var p in playlistFromDB
                    .Where(p => p.activateDeviceCode == activatePlaylist.activateDeviceCode).ToList())
                {
                    purpleDB.DeletePlaylistDB(p.local_id);
                }
            }

            responseDone = true;
        }, true);

        while (!responseDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Mac-key counterpart of SyncActivatePlaylist. It sends the row's device code as mac_id
    /// together with this device's key. "Device not found" arrives in the success callback and
    /// deletes every row sharing the code. The error callback only hides the loader and changes
    /// nothing.
    /// </summary>
    private IEnumerator SyncMacKeyPlaylist(PlaylistDataClass macKeyPlaylist)
    {
        bool responseDone = false;
        string apiCall = screenManager.endPointData.endpoint.mackey ?? "";
        Debug.Log("ApiCall: " + apiCall);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("mac_id", macKeyPlaylist.activateDeviceCode);
        wwwForm.AddField("mac_key", allLoginManager.deviceKey);

        SDKTest.SendApiRequest(apiCall, SDKTest.RequestType.POST, null, null, wwwForm, (response) =>
        {
            Debug.Log("playlistByDevice_PostResponse: " + response);
            if (response.Contains("Get Playlist successfully"))
            {
                PlaylistResponse playlistResponse = JsonUtility.FromJson<PlaylistResponse>(response);

                List<PlaylistDataClass> playlists = new List<PlaylistDataClass>();

                for (int i = 0; i < playlistResponse.data.Count; i++)

                {
                    var p = playlistResponse.data[i].playlist;
                    if (p != null)
                        playlists.Add(p);
                }

                // Matched by cloud id, the same way as in the activation-code sync.
                PlaylistDataClass apiPlaylist = playlists.Find(p => p.id == macKeyPlaylist.id);

                if (apiPlaylist == null)
                {
                    Debug.Log("playlist not Exists");
                    purpleDB.DeletePlaylistDB(macKeyPlaylist.local_id);
                    syncMacKey = true;
                    Debug.Log($"Delete Playlist That Remove from Panel side: {macKeyPlaylist.playlist_name}");
                }
                else
                {
                    Debug.Log("playlist Exists");
                    bool isEdited = IsPlaylistEdited(macKeyPlaylist, apiPlaylist);

                    if (isEdited)
                    {
                        Debug.Log("playlist Edited");
                        //delete old 
                        purpleDB.DeleteCategoryDB(macKeyPlaylist.local_id.ToString(), "live");
                        purpleDB.DeleteCategoryDB(macKeyPlaylist.local_id.ToString(), "movie");
                        purpleDB.DeleteCategoryDB(macKeyPlaylist.local_id.ToString(), "series");
                        purpleDB.DeleteLiveContentDB(macKeyPlaylist.local_id.ToString());
                        purpleDB.DeleteMovieContentDB(macKeyPlaylist.local_id.ToString());
                        purpleDB.DeleteSeriesContentDB(macKeyPlaylist.local_id.ToString());

                        //update new playlist data with existing keycode
                        PlaylistDataClass p = new PlaylistDataClass
                        {
                            id = apiPlaylist.id,
                            user_id = apiPlaylist.user_id,
                            playlist_name = apiPlaylist.playlist_name,
                            type = apiPlaylist.type,
                            dns = apiPlaylist.dns,
                            username = apiPlaylist.username,
                            password = apiPlaylist.password,
                            reseller_code = apiPlaylist.reseller_code,
                            m3u_url = apiPlaylist.m3u_url,
                            epg = apiPlaylist.epg,
                            auth_token = apiPlaylist.auth_token,
                            activateDeviceCode = macKeyPlaylist.activateDeviceCode
                        };
                        purpleDB.UpdatePlaylistDB(macKeyPlaylist.local_id, p);
                        // Set after the row is rewritten. Unchanged playlists leave the flag
                        // false, so no extra rebuild happens.
                        syncMacKey = true;
                    }
                    else
                        Debug.Log("playlist not Edited");
                }
            }
            else if (response.Contains("Device not found"))
            {
                Debug.Log("Device not found:- Remove MacKey Playlist");

                foreach (var p in playlistFromDB
                    .Where(p => p.activateDeviceCode == macKeyPlaylist.activateDeviceCode).ToList())
                {
                    purpleDB.DeletePlaylistDB(p.local_id);
                }
                syncMacKey = true;
            }
            else
            {
                ScreenLoader.IsActive(false);
                PlaylistToast(SettingManager.GetLocalized("Authentication_Failed"));
            }
            responseDone = true;
        }, err =>
        {
            Debug.LogError("playlistByDevice_PostError: " + err);
            ScreenLoader.IsActive(false);
            responseDone = true;
        }, true);

        while (!responseDone)
        {
            yield return null;
        }

    }

    /// <summary>
    /// Reports a change when any of nine fields differs: id, user_id, name, type, dns, username,
    /// password, m3u_url or epg. reseller_code and auth_token are not compared. Example: a new
    /// password alone returns true, while a new auth_token alone returns false. A null argument
    /// counts as unchanged.
    /// </summary>
    private static bool IsPlaylistEdited(PlaylistDataClass oldPlaylist, PlaylistDataClass newPlaylist)
    {
        if (oldPlaylist == null || newPlaylist == null)
            return false;

        return oldPlaylist.id != newPlaylist.id ||
               oldPlaylist.user_id != newPlaylist.user_id ||
               oldPlaylist.playlist_name != newPlaylist.playlist_name ||
               oldPlaylist.type != newPlaylist.type ||
               oldPlaylist.dns != newPlaylist.dns ||
               oldPlaylist.username != newPlaylist.username ||
               oldPlaylist.password != newPlaylist.password ||
               oldPlaylist.m3u_url != newPlaylist.m3u_url ||
               oldPlaylist.epg != newPlaylist.epg;
    }

    /// <summary>
    /// Only while the playlist screen is active in the hierarchy, it asks for confirmation and
    /// quits the application on Exit. Cancel just closes the popup.
    /// </summary>
    public void CheckBackCall()
    {
        if (screenManager.playlistScreen.activeInHierarchy)
        {
            screenManager.ShowExitPopup(SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Exit_Note"), SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Cancel"), () =>
                            {
                                Debug.Log("Application Quit");
                                Application.Quit();
                            }, null);
        }
    }
}
