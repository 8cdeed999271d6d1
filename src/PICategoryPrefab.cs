/*
 * Fills a scrolling row with one pooled PIButtonPrefab per item in profileImageList, reusing
 * buttons from earlier calls and creating only the missing ones. Extra pooled buttons are hidden
 * rather than destroyed, and the content layout is rebuilt at the end.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PICategoryPrefab : MonoBehaviour
{
    [HideInInspector] public ProfileImageListClass profileImageList;

    public TMP_Text piCategoryName;

    [SerializeField] private PIButtonPrefab piButtonPrefab;
    [SerializeField] private ScrollRect piContent;
    [SerializeField] private List<PIButtonPrefab> createdPIButtonObjPool = new();

    public void CreateProfileImageButtons()
    {
        for (int i = 0; i < profileImageList.items.Count; i++)
        {
            PIButtonPrefab piButtonObj;
        
            // With 3 pooled buttons and 5 items, only indexes 3 and 4 create new buttons, and the
            // pool grows to 5.
            if (i >= createdPIButtonObjPool.Count)
            {
                // Instantiate and add to pool if not yet created
                piButtonObj = Instantiate(piButtonPrefab, piContent.content.transform);
                createdPIButtonObjPool.Add(piButtonObj);
            }

            // Set the image data for the button
            piButtonObj = createdPIButtonObjPool[i];
            piButtonObj.piData = profileImageList.items[i];
            piButtonObj.SetPIButtonValue();
            piButtonObj.gameObject.SetActive(true);
        }

        // Hides pooled buttons past the item count. For example, 2 items over a pool of 5 hides
        // indexes 2 to 4.
        for (int i = profileImageList.items.Count; i < createdPIButtonObjPool.Count; i++)
        {
            createdPIButtonObjPool[i].gameObject.SetActive(false);
        }
        ScreenManager.Instance.SetContent_ForceRebuild(piContent.content);
    }
}
