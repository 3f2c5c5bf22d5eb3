/*
 * Builds and tracks the room-template cards in two lists, spec templates and project templates. It
 * instantiates one prefab per room definition from RoomManager and fills in each card's title,
 * icon, definition and id. A rebuild destroys the previous cards first. The project list is filled
 * only when the current spec has a non-zero project id. The selection is kept as a room id in
 * selectedTemplate and mirrored onto the cards by switching each card's overlay on or off. Guests
 * are sent to the login pop-up before any new room is created.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    public class UIRoomTemplatesManager : MonoBehaviour
    {
        /// <summary>
        /// The cards are kept in these lists so that ClearRoomTemplateContainers and SetSelected
        /// can reach them. Every card created by PopulateContainerWithRoomTemplates is added to one
        /// of the two lists.
        /// </summary>
        public List<UIRoomTemplate> specRoomTemplateUIObjects = new List<UIRoomTemplate>();
        public List<UIRoomTemplate> projectRoomTemplateUIObjects = new List<UIRoomTemplate>();
        public Transform specRoomTemplatesContainer;
        public Transform projectRoomTemplatesContainer;
        public GameObject projectRoomTemplatesHolder;
        public GameObject roomTemplateUIPrefab;

        public RoomManager roomManager;

        /// <summary>
        /// Room id of the highlighted card. It is empty until SetSelected runs.
        /// </summary>
        public string selectedTemplate = "";
        public UIRoomEditor roomEditor;

        /// <summary>
        /// Width and height in pixels of the square render textures used when capturing template
        /// icons.
        /// </summary>
        private int roomTemplateIconTextureSize = 512;

        public void PopulateContainerWithRoomTemplates()
        {
            // Clearing first keeps repeated calls from stacking duplicate cards in the containers.
            ClearRoomTemplateContainers();

            foreach (var def in RoomManager.Instance.specRoomDefinitions)
            {
                var go = Instantiate(roomTemplateUIPrefab, specRoomTemplatesContainer);
                var uiRoomTemplate = go.GetComponent<UIRoomTemplate>();
                uiRoomTemplate.roomTemplatesManager = this;
                // For example, a prefab named Card and a room named Kitchen give a GameObject
                // called Card_Kitchen.
                go.name = roomTemplateUIPrefab.name + "_" + def.roomName;
                uiRoomTemplate.roomTemplateTitle.text = def.roomName;
                uiRoomTemplate.roomTemplateIcon.sprite = def.icon;
                uiRoomTemplate.roomTemplateSubtitle.text = "";
                uiRoomTemplate.roomDefintion = def;
                uiRoomTemplate.id = def.roomId;
                specRoomTemplateUIObjects.Add(uiRoomTemplate);
            }

            // A project id of 0 hides the project section and leaves its list empty.
            if (SpecBuilder.Instance.currentSpec.projectId != 0)
            {
                projectRoomTemplatesHolder.SetActive(true);
                foreach (var def in RoomManager.Instance.projectRoomDefinitions)
                {
                    var go = Instantiate(roomTemplateUIPrefab, projectRoomTemplatesContainer);
                    var uiRoomTemplate = go.GetComponent<UIRoomTemplate>();

                    // With no project id configured, project cards cannot be deleted, so their
                    // delete button is hidden and dropped, so that hovering the card shows none.
                    if (string.IsNullOrEmpty(ProjectConfigManager.Instance.GetProjectId()))
                    {
                        uiRoomTemplate.deleteButton.SetActive(false);
                        uiRoomTemplate.deleteButton = null;
                    }

                    uiRoomTemplate.roomTemplatesManager = this;
                    go.name = roomTemplateUIPrefab.name + "_" + def.roomName;
                    uiRoomTemplate.roomTemplateTitle.text = def.roomName;
                    uiRoomTemplate.roomTemplateIcon.sprite = def.icon;
                    uiRoomTemplate.roomTemplateSubtitle.text = "";
                    uiRoomTemplate.roomDefintion = def;
                    uiRoomTemplate.id = def.roomId;
                    projectRoomTemplateUIObjects.Add(uiRoomTemplate);
                }
            }
            else
            {
                projectRoomTemplatesHolder.SetActive(false);
            }

            // Highlights the card whose id matches the room currently loaded. The call goes
            // through the manager that UIManager references, not directly through this instance.
            UIManager.Instance.uIRoomTemplatesManager.SetSelected(RoomManager.Instance.currentRoomDefinition.roomId);
        }

        public void ClearRoomTemplateContainers()
        {
            // Destroy only takes effect later in the frame, so clearing the lists right away keeps
            // SetSelected and later rebuilds from reaching cards that are about to disappear.
            for (int i = 0; i < specRoomTemplateUIObjects.Count; i++)
            {
                Destroy(specRoomTemplateUIObjects[i].gameObject);
            }
            specRoomTemplateUIObjects.Clear();

            for (int i = 0; i < projectRoomTemplateUIObjects.Count; i++)
            {
                Destroy(projectRoomTemplateUIObjects[i].gameObject);
            }
            projectRoomTemplateUIObjects.Clear();
        }

        /// <summary>
        /// Renders every spec template against a transparent background. The camera's background
        /// alpha is cached and set to 0, then each template is loaded into the room and rendered
        /// into its own new square texture, and finally the alpha is restored. Because each
        /// template is loaded in turn, the current room changes as a side effect.
        /// </summary>
        private void CaptureAndUpdateRoomTemplatesIcons()
        {
            float cachedMainCameraAlpha = roomManager.mainCamera.backgroundColor.a;
            // keep the background color, but make it transparent
            roomManager.mainCamera.backgroundColor = new Color(
                    roomManager.mainCamera.backgroundColor.r,
                    roomManager.mainCamera.backgroundColor.g,
                    roomManager.mainCamera.backgroundColor.b,
                    0
            );
            for (int i = 0; i < specRoomTemplateUIObjects.Count; ++i)
            {
                Debug.Log("<size=20><color=red> run Execute </color></size>");

                // The third argument is the depth buffer size in bits.
                RenderTexture texture = new RenderTexture(roomTemplateIconTextureSize, roomTemplateIconTextureSize, 32);
                roomManager.SetCurrentRoomTemplate(specRoomTemplateUIObjects[i].roomDefintion);
                roomManager.mainCamera.targetTexture = texture;
                roomManager.mainCamera.Render();
            }

            // restore the main camera background color alpha
            roomManager.mainCamera.backgroundColor = new Color(
                    roomManager.mainCamera.backgroundColor.r,
                    roomManager.mainCamera.backgroundColor.g,
                    roomManager.mainCamera.backgroundColor.b,
                    cachedMainCameraAlpha
            );

            Camera.main.targetTexture = null;
        }

        #region UI Event Callbacks
        public void EditRoom(RoomDefinition roomDef)
        {
            roomEditor.Init();
        }

        /// <summary>
        /// selectedRoomTemplate must be a valid index into specRoomTemplateUIObjects. The stored
        /// selection is that card's room id, and cards in both lists are highlighted by position
        /// rather than by id.
        /// </summary>
        public void SetSelected(int selectedRoomTemplate)
        {
            selectedTemplate = specRoomTemplateUIObjects[selectedRoomTemplate].roomDefintion.roomId;

            for (int i = 0; i < specRoomTemplateUIObjects.Count; i++)
            {
                specRoomTemplateUIObjects[i].UpdateUIAppearance(selectedRoomTemplate == i);
            }

            for (int i = 0; i < projectRoomTemplateUIObjects.Count; i++)
            {
                projectRoomTemplateUIObjects[i].UpdateUIAppearance(selectedRoomTemplate == i);
            }
        }

        /// <summary>
        /// string.Equals compares ordinally, so ids must match exactly, including case. For an id
        /// that no card has, the id is still stored and every card is unhighlighted.
        /// </summary>
        public void SetSelected(string selectedRoomTemplateId)
        {
            selectedTemplate = selectedRoomTemplateId;

            for (int i = 0; i < specRoomTemplateUIObjects.Count; i++)
            {
                specRoomTemplateUIObjects[i].UpdateUIAppearance(string.Equals(selectedRoomTemplateId, specRoomTemplateUIObjects[i].id));
            }

            for (int i = 0; i < projectRoomTemplateUIObjects.Count; i++)
            {
                projectRoomTemplateUIObjects[i].UpdateUIAppearance(string.Equals(selectedRoomTemplateId, projectRoomTemplateUIObjects[i].id));
            }
        }

        public void OnCreateNewRoomButton()
        {
            // Guests get the login pop-up and no room definition is created.
            if (VsbApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }

            RoomManager.Instance.CreateNewRoomDefinition();
        }

        #endregion

    }

}
