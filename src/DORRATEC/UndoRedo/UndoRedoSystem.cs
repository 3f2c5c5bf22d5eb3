using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Runs the room's changes of template.
    /// </summary>
    public class UndoRedoSystem : MonoBehaviour
    {
        public static UndoRedoSystem Instance;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Makes the template the room, highlights it and saves the spec's room config.
        /// </summary>
        public void ExecuteChangeRoomTemplateCommand(RoomDefinition newRoomDefinition, RoomDefinition currentRoomDefinition, string newRoomId, string currentRoomId)
        {
            RoomManager.Instance.SetCurrentRoomTemplate(newRoomDefinition);
            UIManager.Instance.uIRoomTemplatesManager.SetSelected(newRoomId);
            if (StateManager.Instance.isCurrentState(VSBState.RoomEdit2D))
            {
                UIRoomEditor.instance.Init();
            }
            RoomManager.Instance.SaveRoomConfig(false);
        }
    }
}
