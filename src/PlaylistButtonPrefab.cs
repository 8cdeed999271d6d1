/*
 * Renders one playlist row and sends its click to an action chosen by which action button is
 * shown. SetValue fills the labels, icon and address from playlistData and hides all three action
 * buttons. Other code can show one of them through the public fields to switch the click from
 * opening the playlist to send-to-cloud, edit or delete. Send-to-cloud and delete both ask for
 * confirmation first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlaylistButtonPrefab : MonoBehaviour
{
    public PlaylistDataClass playlistData;

    [SerializeField] private Button playlistButton;
    [SerializeField] private Image buttonImage;
    
    [SerializeField] private Image playlistType;
    [SerializeField] private Sprite xstreamIcon;
    [SerializeField] private Sprite m3uIcon;
    [SerializeField] private Sprite onestreamIcon;
    [SerializeField] private Sprite logInCodeIcon;
    
    [SerializeField] private TMP_Text playlistName;
    [SerializeField] private TMP_Text playlistUrl;
    
    [SerializeField] private TMP_Text localCloudText;
    public GameObject sendToCloudButton;
    public GameObject editButton;
    public GameObject deleteButton;

    private void Start()
    {
        playlistButton.onClick.AddListener(PrefabButtonClick);
    }

    public void SetValue()
    {
        // Tagged Cloud only when the playlist has an id and user_id, that user_id matches the user
        // from SDKTest.GetPurplelogin, and no activateDeviceCode is set. A null anywhere in that
        // chain yields null, which never equals the non-empty user_id.
        if (!string.IsNullOrEmpty(playlistData.id) && !string.IsNullOrEmpty(playlistData.user_id) && SDKTest.GetPurplelogin()?.data?.user?.user_id == playlistData.user_id && string.IsNullOrEmpty(playlistData.activateDeviceCode))
        {
            localCloudText.text = SettingManager.GetLocalized("Cloud");
        }
        else
        {
            localCloudText.text = SettingManager.GetLocalized("Local");
        }
        
        // A non-empty activateDeviceCode always shows logInCodeIcon. Otherwise the type picks the
        // icon: "2" gives m3uIcon, for example, and an unknown type clears the sprite.
        if (string.IsNullOrEmpty(playlistData.activateDeviceCode))
        {
            playlistType.sprite = playlistData.type switch
            {
                "1" => xstreamIcon,
                "2" => m3uIcon,
                "4" => onestreamIcon,
                "5" => logInCodeIcon,
                _ => null
            };
        }
        else if (!string.IsNullOrEmpty(playlistData.activateDeviceCode))
        {
            playlistType.sprite = logInCodeIcon;
        }
        
        playlistName.text = playlistData.playlist_name;
        
        // The real address shows only when ShowDNS is 1, the type isn't "5" and no device code is
        // set. Type "2" shows m3u_url and other types show dns. Every other case shows the fixed
        // masked text.
        if (SettingManager.ShowDNS == 1 && playlistData.type != "5" && string.IsNullOrEmpty(playlistData.activateDeviceCode))
        {
            this.playlistUrl.text = playlistData.type == "2" ? playlistData.m3u_url : playlistData.dns;
        }
        else
        {
            this.playlistUrl.text = "https://****************";
        }

        // Hiding all action buttons puts PrefabButtonClick in its open branch until other code
        // shows one of them again.
        sendToCloudButton.SetActive(false);
        editButton.SetActive(false);
        deleteButton.SetActive(false);
    }

    private void PrefabButtonClick()
    {
        var sendToCloudActive = sendToCloudButton.activeSelf;
        var editButtonActive = editButton.activeSelf;
        var deleteButtonActive = deleteButton.activeSelf;

        // If several action buttons are active, the first in the order send-to-cloud, edit, delete
        // wins.
        if (!sendToCloudActive && !editButtonActive && !deleteButtonActive)
        {
            //OPEN
            Debug.Log("Playlist Click - Open: " + playlistData.playlist_name);
            ProfileManager.Instance.PlaylistButtonClick(playlistData);
        }
        else if (sendToCloudActive)
        {
            //SendToCloud
            Debug.Log("Playlist Click - SendToCloud: " + playlistData.playlist_name);
            ScreenManager.Instance.ShowExitPopup(SettingManager.GetLocalized("Move_To_Cloud"), SettingManager.GetLocalized("Move_To_Cloud_Note"), SettingManager.GetLocalized("Yes"), SettingManager.GetLocalized("No"), SendPlaylistToCloud, null);
        }
        else if (editButtonActive)
        {
            //Edit
            Debug.Log("Playlist Click - Edit: " + playlistData.playlist_name);
            PlaylistManager.Instance.Edit(playlistData);
        }
        else if (deleteButtonActive)
        {
            //Delete
            Debug.Log("Playlist Click - Delete: " + playlistData.playlist_name);
            ScreenManager.Instance.ShowExitPopup(SettingManager.GetLocalized("Delete_Playlist"), SettingManager.GetLocalized("Delete_Playlist_Note"), SettingManager.GetLocalized("Yes"), SettingManager.GetLocalized("No"), () => PlaylistManager.Instance.Delete(playlistData), null);
        }
    }

    private void SendPlaylistToCloud()
    {
        PlaylistManager.Instance.SendToCloud(playlistData);
    }

    private void OnDestroy()
    {
        playlistButton.onClick.RemoveListener(PrefabButtonClick);
    }
}
