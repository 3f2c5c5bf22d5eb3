/// <summary>
/// The application's states. Each is a state of the scene's Animator, entered by the trigger
/// "&lt;State&gt;Trigger" or the bool "is&lt;State&gt;" (see StateChanger).
/// </summary>
public enum VSBState
{
	Init,
	Login,
	LoginTab,
	SignUpTab,
	QuickStart,
	CreateMySpace,
	SpecSelection,
	SpecSelectionMain,
	ExploreVsbNavigation,
	InitializeRoomEdit3D,
	RoomEdit3D,
	RoomEdit2D,
	InitializeDrawingEditor,
	DrawingEditor,
	UserSettingsMenu,
	VRView
}
