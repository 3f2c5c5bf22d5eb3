/*
 * Drives one room-template card. Selecting it asks for confirmation through the shared warning
 * pop-up and, on Continue, hands the template change to the undo/redo system. Hovering shows the
 * card's delete button. Guests are sent to the login pop-up instead of getting the confirmation.
 * UIRoomTemplatesManager fills in the card's definition, id and manager reference when it builds
 * the card.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using DORRATEC.UndoRedo;
using UnityEngine.UI;

namespace DORRATEC
{
    public class UIRoomTemplate : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image roomTemplateIcon;
        public TextMeshProUGUI roomTemplateTitle;
        public TextMeshProUGUI roomTemplateSubtitle;
        public GameObject selectionOverlay;
        public GameObject deleteButton;
        public RoomDefinition roomDefintion;
        public RoomTemplate roomTemplate;
        public UIRoomTemplatesManager roomTemplatesManager;

        public string id;

        /// <summary>
        /// Both handlers are attached to the shared pop-up. The Closed handler detaches both, so
        /// once the pop-up raises Closed, no subscription is left behind and a later card's
        /// Continue will not also run this card's change.
        /// </summary>
        public void RoomTemplateSelected()
        {
            if (VsbApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }

            // Display Warning pop up with "Continue"
            UIManager.Instance.warningPopUp.gameObject.SetActive(true);

            // Subscribe to delegates
            UIManager.Instance.warningPopUp.OnWarningWindowContinue += ExecuteTemplateChange;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribeTemplateChange;

            UIManager.Instance.warningPopUp.Init("Loading " + roomDefintion.roomName,
                "Loading a room template will overwrite any unsaved changes made to the current room.\n\nDo you wish to continue?",
                "Continue");
        }

        // Changes the room to the respective room template
        public void ExecuteTemplateChange()
        {
            // The room manager's current definition and the card manager's selected id are read
            // when Continue is pressed, not when the pop-up was opened.
            UndoRedoSystem.Instance.ExecuteChangeRoomTemplateCommand(roomDefintion, roomTemplatesManager.roomManager.currentRoomDefinition, id, roomTemplatesManager.selectedTemplate);
        }

        // Unsubscribe the Delegates
        protected void UnsubscribeTemplateChange()
        {
            UIManager.Instance.warningPopUp.OnWarningWindowContinue -= ExecuteTemplateChange;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribeTemplateChange;
		}

        public void EditRoom()
        {
            roomTemplatesManager.EditRoom(roomDefintion);
        }
        public void UpdateUIAppearance(bool isSelectedRoom)
        {
            selectionOverlay.SetActive(isSelectedRoom);
        }
        public void OnDeleteButton()
        {
            RoomManager.Instance.DeleteRoomDefinition(id);
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            // deleteButton can be null because the manager drops it for project cards when no
            // project id is configured. In that case hovering changes nothing.
            if (deleteButton != null)
            {
                deleteButton.SetActive(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (deleteButton != null)
            {
                deleteButton.SetActive(false);
            }
        }
    }
}
