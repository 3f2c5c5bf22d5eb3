/*
 * Plays the player's scene through Scene.Do scripts (mouse, press, release, click, type, call,
 * wait) and checks both the live scene and the config the backend saved. Open logs in only when no
 * session exists, sets the spec id, enters the InitializeRoomEdit3D state and can switch to the 2D
 * editor. Mouse projects a floor point through the editor camera, so clicks land on walls given in
 * world metres. Plan, Texts and Wall read the room back, and SpecRoom takes a locked copy of the
 * stored spec config to prove that an edit was saved.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using DORRATEC.NetworkService;
using TMPro;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The room of a spec, in 3D and in the 2D editor, run in the player's scene against the backend.</summary>
    public class RoomTests : SceneTest
    {
        /// <summary>
        /// Path prefixes in the scene; Divisions is the wall division editor, nested under the wall
        /// options menu.
        /// </summary>
        const string Editor = "UIRoomEditor/", Templates = "UIRoomTemplatesManager/", Divisions = Editor + "wallOptions/wallDivisionEditor";

        // The units are the settings' static choice, which outlives a scene.
        public RoomTests() => UISettingsManager.isMetric = true;

        /// <summary>
        /// Start runs the program's first frames (config, palette, first state) before the login
        /// request.
        /// </summary>
        void LogIn()
        {
            Start();
            Assert.Equal(0, Run(() => RemoteDataService.Instance.Login("demo@example.com", "Demo1234!")));
        }

        /// <summary>Opens the spec as the spec selection does (the 3D room then), or in the 2D editor.</summary>
        void Open(string specId, bool in2D = false)
        {
            // A null email means no session yet, so a test can call Open several times and log in
            // only once.
            if (RemoteDataService.Instance.GetEmail() == null) LogIn();
            VsbApplication.Instance.specId = specId;
            // The 0.1-second waits let frames run so that the state change, the room load and the
            // view switch complete before the test reads them.
            Do("call StateManager.EnterStateTrigger InitializeRoomEdit3D\nwait 0.1" + (in2D ? "\ncall UIViews.ToggleViews\nwait 0.1" : ""));
        }

        /// <summary>The mouse over that point of the floor, as the 2D editor's camera sees it (over UI if named).</summary>
        static string Mouse(float x, float z, string over = "")
        {
            // The point is on the floor plane (y = 0), so the screen position is where the editor
            // camera shows that floor spot.
            Vector3 p = UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(new Vector3(x, 0, z));
            // Invariant formatting keeps a '.' decimal point whatever the culture. The optional
            // third word names the UI object under the pointer and must be quoted when the path
            // has spaces.
            return FormattableString.Invariant($"mouse {p.x} {p.y} {over}");
        }

        string Click(float x, float z, string over = "") => Do(Mouse(x, z, over) + "\npress left\nrelease left");

        /// <summary>The corner points (x,z) of the room.</summary>
        static string Plan => string.Join(" ", MeshCreator.instance.wallProperties.Select(w => FormattableString.Invariant($"{w.wallPoints.x:0.##},{w.wallPoints.z:0.##}")));

        /// <summary>
        /// Only active, non-empty labels count, joined in hierarchy order; the four wall lengths of
        /// a 4 × 3 room read "4m 3m 4m 3m".
        /// </summary>
        string Texts(string path) => string.Join(" ", Scene.Find(path).GetComponentsInChildren<TMP_Text>().Where(t => t.gameObject.activeInHierarchy && t.text != "").Select(t => t.text));

        static GameObject Wall(int i) => MeshCreator.instance.walls[i];

        JsonNode SpecRoom(string specId)
        {
            // DeepClone under the store's lock gives a snapshot, so a later request cannot change
            // the node the test is reading.
            lock (Store.Gate) return Store.SpecConfigs[specId]["config"].DeepClone();
        }

        /// <summary>
        /// Compares distance with a 1e-3 tolerance because positions come from float transforms and
        /// bounds.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"Expected {expected}, got {actual}");

        [Fact]
        public void OpeningASpecBuildsItsSavedRoomListsItsTemplatesAndEntersThe3DRoom()
        {
            // Spec 21 is saved as a 4 m by 3 m rectangle, with corners listed counter-clockwise
            // from the origin.
            Open("21");
            Assert.Equal("RoomEdit3D", State);
            Assert.Equal("0,0 4,0 4,3 0,3", Plan);
            // The wall's parent carries the tag, surface, collider and renderer, while the child
            // Wall(1) is tagged BackWall and has its own collider disabled.
            Transform wall = Wall(1).transform.parent;
            Assert.Equal(("Wall", "BackWall", RoomSurface.surface.wall), (wall.tag, Wall(1).tag, wall.GetComponent<RoomSurface>().assignedSurface));
            // Wall 1 runs along x = 4 from z 0 to 3, so its collider centre is at z 1.5 and at
            // half of the 2.75 m height, 1.375.
            Near(new Vector3(4f, 1.375f, 1.5f), wall.GetComponent<BoxCollider>().bounds.center);
            Near(new Vector3(0.15f, 2.75f, 3f), wall.GetComponent<MeshRenderer>().bounds.size);
            Assert.False(Wall(1).GetComponent<BoxCollider>().enabled);
            Near(new Vector3(4f, 0.1f, 3f), Scene.Find("MeshCreator/Floor").GetComponent<BoxCollider>().bounds.size);
            Assert.Equal("Washroom", Texts(Templates + "specRoomTemplatesContainer"));
            Assert.Equal("Washroom Vanity", Texts(Templates + "projectRoomTemplatesContainer"));
            // The room's template (id 1) is highlighted in both lists.
            Assert.Equal(new[] { true, true, false }, new[] { "spec", "project" }.SelectMany(l => Scene.Find(Templates + l + "RoomTemplatesContainer").GetComponentsInChildren<UIRoomTemplate>())
                .Select(t => t.selectionOverlay.activeSelf));

            // A spec never saved with no project starts from the first floor plan; one that cannot be loaded goes back.
            Open("28");
            // Spec 28 gives a 2.5 m by 2 m room, and with no project the project template list is
            // hidden.
            Assert.Equal(("RoomEdit3D", "0,0 2.5,0 2.5,2 0,2"), (State, Plan));
            Assert.False(Scene.Find(Templates + "projectRoomTemplatesHolder").activeSelf);
            // Spec 999 cannot be loaded, so the program falls back to spec selection.
            Open("999");
            Assert.Equal("SpecSelection", State);
        }

        [Fact]
        public void ViewButtonsSwitchBetween3DAnd2DOnlyFromTheRoom()
        {
            Open("21");
            var views = Scene.Get<UIViews>();
            Do("call UIViews.ToggleViews\nwait 0.1");
            Assert.Equal("RoomEdit2D", State);
            // In 2D the ortho button background shows at alpha 0.2 and the perspective one is
            // clear.
            Assert.Equal((0.2f, Color.clear), (views.orthoViewBG.color.a, views.perspViewBG.color));
            Assert.True(Scene.Find("UIRoomEditor").activeSelf);
            // Asking for the ortho view while already in 2D keeps the state.
            Do("call UIViews.SetOrthoView\nwait 0.1");
            Assert.Equal("RoomEdit2D", State);
            Do("call UIViews.ToggleViews\nwait 0.1");
            Assert.Equal(("RoomEdit3D", Color.clear), (State, views.orthoViewBG.color));
            Assert.False(Scene.Find("UIRoomEditor").activeSelf);
            // From the Login state the toggle changes nothing, because the view buttons act only
            // in the room states.
            Do("call StateManager.EnterStateTrigger Login\ncall UIViews.ToggleViews\nwait 0.1");
            Assert.Equal("Login", State);
        }

        [Fact]
        public void AClickOnAWallIn2DHighlightsItOpensItsMenuAndItsHandle()
        {
            Open("21", true);
            // The point (1, 0) lies on wall 0, the edge along z = 0.
            Click(1f, 0f);
            var menu = UIRoomEditor.instance.wallOptions;
            Assert.Equal(Input.mousePosition, menu.transform.position);
            Assert.Equal("Selected wall", Wall(0).GetComponent<MeshRenderer>().sharedMaterial.name);
            Transform handle = Scene.Find(Editor + "Wall Drag Point").transform;
            // The drag handle sits at wall 0's midpoint (2, 0), pushed 0.1 m outside the room.
            Near(UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(new Vector3(2f, 0f, -0.1f)), handle.position);

            Click(4f, 2f);
            // Selecting wall 1 restores wall 0's surface material; the handle turns 90° to lie
            // along the new wall.
            Assert.Equal(("Surface (Instance)", "Selected wall"), (Wall(0).GetComponent<MeshRenderer>().sharedMaterial.name, Wall(1).GetComponent<MeshRenderer>().sharedMaterial.name));
            Assert.Equal(90f, Mathf.Round(Scene.Find(Editor + "Wall Drag Point").transform.eulerAngles.z));
            // A click over the UI is not for the room; one beside the room drops the handle.
            Click(2f, 3f, Templates.TrimEnd('/'));
            Assert.Equal("Selected wall", Wall(1).GetComponent<MeshRenderer>().sharedMaterial.name);
            // A click outside the room clears the selection; "wait 0" runs a frame so the handle's
            // destruction takes effect before Find.
            Click(-2f, 5f);
            Do("wait 0");
            Assert.Null(Scene.Find(Editor + "Wall Drag Point"));
        }

        [Fact]
        public void ACornerAddedWhereTheWallWasClickedCanBeDeletedDownToThree()
        {
            Open("21", true);
            // A click 0.05 m inside wall 0 at x = 1.5 picks that wall and marks where AddPoint
            // splits it.
            Click(1.5f, 0.05f);
            Do("click " + Editor + "wallOptions/AddPoint");
            Assert.Equal("0,0 1.5,0 4,0 4,3 0,3", Plan);
            // The new wall, index 1 from x 1.5 to 4, carries one division at 1.2 m.
            Assert.Equal(new[] { 1.2f }, MeshCreator.instance.wallProperties[1].division);
            Assert.Equal(5, Scene.Find("MeshCreator").transform.Cast<Transform>().Count(t => t.CompareTag("Wall")));
            // The five labels follow the split: 1.5 and 2.5 m for the two halves, then the three
            // walls left unchanged.
            Assert.Equal("1.5m 2.5m 3m 4m 3m", Texts("UIRoomEditor"));

            // The last one is refused: a room keeps three corners.
            foreach (int point in new[] { 1, 3, 0 })
            {
                // The corner markers are UI objects, so their transform position is already in
                // screen space.
                Vector3 at = Scene.Find(Editor + "Point " + point).transform.position;
                Do(FormattableString.Invariant($"mouse {at.x} {at.y} \"{Editor}Point {point}\"\npress left\nrelease left\nclick {Editor}deletePointOption/Delete"));
            }
            // Deleting points 1 and 3 leaves three corners. Point 0 is then refused, so the room
            // stays a triangle.
            Assert.Equal("0,0 4,0 4,3", Plan);
        }

        [Fact]
        public void DraggingAWallHandleMovesTheWallAndACornerDraggedStaysInTheArea()
        {
            Open("21", true);
            Click(2f, 0f);
            string handle = $"\"{Editor}Wall Drag Point\"";
            // The drag starts on the handle at z −0.1 and moves 2 m to z 1.9, so wall 0 moves from
            // z 0 to z 2.
            Do(Mouse(2f, -0.1f, handle) + "\npress left\n" + Mouse(2f, 0.9f) + "\n" + Mouse(2f, 1.9f) + "\nrelease left");
            Assert.Equal("0,2 4,2 4,3 0,3", Plan);
            Near(new Vector3(2f, 1.375f, 2f), Wall(0).GetComponent<BoxCollider>().bounds.center);
            // Moving wall 0 shortens the side walls to 1 m, and its collider and the Point 1
            // marker follow.
            Assert.Equal("4m 1m 4m 1m", Texts("UIRoomEditor"));
            Near(UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(new Vector3(4f, 0f, 2f)), Scene.Find(Editor + "Point 1").transform.position);
            // The same handle drags the wall again, now by its new corners.
            Do(Mouse(1f, 1.9f, handle) + "\npress left\n" + Mouse(1f, 0.9f) + "\nrelease left");
            Assert.Equal("0,1 4,1 4,3 0,3", Plan);
            // The stored z of 1 shows that the drag is written to the backend.
            Assert.Equal(1f, (float)SpecRoom("21")["currentRoomDefinition"]["wallProperties"][1]["wallPoints"]["z"], 3);

            Do(Mouse(4f, 3f, $"\"{Editor}Point 2\"") + "\npress left\n" + Mouse(7f, 3f) + "\nrelease left");
            // Corner 2 at (4, 3) dragged toward x 7 stops at x 5.
            Assert.Equal("0,1 4,1 5,3 0,3", Plan);

            // A press on the handle without a drag leaves nothing for the next drag to take.
            Do(Mouse(1f, 0.9f, handle) + "\npress left\nrelease left");
            Do(Mouse(4f, 1f, $"\"{Editor}Point 1\"") + "\npress left\n" + Mouse(4f, 2f) + "\nrelease left");
            Do(Mouse(1f, 0.9f, handle) + "\npress left\n" + Mouse(1f, 0.4f) + "\nrelease left");
            // Corner 1 first goes from (4, 1) to (4, 2). The wall drag of −0.5 then moves both
            // ends, so (0, 1)→(0, 0.5) and (4, 2)→(4, 1.5).
            Assert.Equal("0,0.5 4,1.5 5,3 0,3", Plan);
        }

        [Fact]
        public void DecorHeldFollowsTheWallWithinItsEndsIsPlacedSelectedDraggedAndDeleted()
        {
            Open("21", true);
            Do("click WallDecorPlacer/Door\nwait 0.2");
            GameObject door = GameObject.Find("Door(Clone)");
            // The door follows wall 0 while it is held, but no nearer than 0.55 m to either end of
            // the 4 m wall, so 0.2 gives 0.55 and 3.9 gives 3.45. A mouse inside the room at (3,
            // 1.5) still puts it on wall 0.
            foreach (var (x, z, placed) in new[] { (1f, 0f, 1f), (0.2f, 0f, 0.55f), (3.9f, 0.05f, 3.45f), (3f, 1.5f, 3f) })
            {
                Do(Mouse(x, z));
                Near(new Vector3(placed, 0f, 0f), door.transform.position);
            }
            Assert.Equal(Wall(0).transform, door.transform.parent);
            // Placing the door records it on the wall and in the saved config, and leaves it
            // selected.
            Do("press left\nrelease left");
            var wall = MeshCreator.instance.wallProperties[0];
            Assert.Equal("Door", wall.wallDecorTypes.Single());
            Assert.Equal("Door", (string)SpecRoom("21")["currentRoomDefinition"]["wallProperties"][0]["wallDecorTypes"][0]);
            Near(new Vector3(3f, 0f, 0f), wall.wallDecorLocalPos.Single());
            Assert.Equal("Selected decor", door.GetComponentInChildren<Renderer>().sharedMaterial.name);

            // A right click drops the decor held.
            Do("click WallDecorPlacer/Window\nwait 0.2\n" + Mouse(4f, 1f) + "\npress right\nrelease right\nwait 0");
            // A right click destroys the held window, and nothing is added to wall 1.
            Assert.Null(GameObject.Find("Window(Clone)"));
            Assert.Empty(MeshCreator.instance.wallProperties[1].wallDecorTypes);

            // A click on the decor selected drags it; on another, it only selects.
            Do(Mouse(3f, 0.12f) + "\npress left\n" + Mouse(2f, 0.12f) + "\nrelease left");
            Near(new Vector3(2f, 0f, 0f), wall.wallDecorLocalPos.Single());
            Click(1f, 0f);
            // A click elsewhere on the wall deselects the door, so it gets its own material back.
            Assert.Equal("Door (Instance)", door.GetComponentInChildren<Renderer>().sharedMaterial.name);
            // A click on an unselected door selects it and does not move it; the delete option
            // then holds that door.
            Click(2f, 0.12f);
            Near(new Vector3(2f, 0f, 0f), door.transform.position);
            Assert.Equal(door, UIRoomEditor.instance.deleteWallDecorOption.wallDecor);
            // Deleting removes the door from the wall, from the saved config and from the scene;
            // the wait lets the destruction finish.
            Do("click " + Editor + "deleteWallDecorOption/Delete\nwait 0");
            Assert.Empty(wall.wallDecorTypes);
            Assert.Empty(SpecRoom("21")["currentRoomDefinition"]["wallProperties"][0]["wallDecorTypes"].AsArray());
            Assert.Null(GameObject.Find("Door(Clone)"));
        }

        [Fact]
        public void HeightDivisionsAreSetBySliderOrTypedInEitherUnitUpToTenAndKeptOnlyWhenSaved()
        {
            Open("21", true);
            Click(2f, 0f);
            Do("click " + Editor + "wallOptions/Divisions");
            string first = Divisions + "/SlidersContainer/WallDivisionSlider(Clone)/";
            UIWallDivision division = Scene.Find(first.TrimEnd('/')).GetComponent<UIWallDivision>();
            UIDiagramDivisionLine line = Scene.Find(Divisions).GetComponentsInChildren<UIDiagramDivisionLine>().Single();
            // The slider is a fraction of the 2.75 m wall height, so 1.2 m gives 1.2 / 2.75.
            Assert.Equal((1.2f / 2.75f, "1.2", "2.75m"), (division.slider.value, division.metersInput.text, Texts(Divisions + "/TotalHeightDisplay")));
            Assert.Equal(("1.2m", 120f), (line.divisionLabel.text, Mathf.Round(line.transform.localPosition.y)));

            Do($"type {first}metersInput 0.55");
            // 0.55 m is 0.2 of 2.75, and 21.65 in is shown as 1 ft 10 in once the inches are
            // rounded.
            Assert.Equal((0.2f, "0.55m", "1", "10"), (division.slider.value, line.divisionLabel.text, division.feetInput.text, division.inchesInput.text));
            Do($"call UISettingsManager.OnToggleMetricSystem false\ntype {first}imperialInputPannel/feetInput 3\ntype {first}imperialInputPannel/inchesInput 4");
            // 3 ft 4 in is 40 in, which is 1.016 m, so the slider becomes 1.016 / 2.75. The
            // imperial inputs show while the units are imperial.
            Assert.Equal((1.016f / 2.75f, "3' 4\"", "1.016"), (division.slider.value, line.divisionLabel.text, division.metersInput.text));
            Assert.True(division.imperialInputPannel.activeSelf);
            Do("call UISettingsManager.OnToggleMetricSystem true");

            // The add slider adds a division where it is let go, and hides at ten.
            foreach (float value in new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.9f, 0.8f })
                Do(FormattableString.Invariant($"call {Divisions}/SlidersContainer/AddSliderIcon.set_value {value}"));
            // Nine add-slider drops plus the existing division make ten, at which point the add
            // icon hides; removing one shows it again.
            Assert.Equal(10, Scene.Find(Divisions).GetComponentsInChildren<UIWallDivision>().Length);
            Assert.False(Scene.Find(Divisions + "/SlidersContainer/AddSliderIcon").activeSelf);
            Do($"click {first}Remove\nwait 0");
            Assert.True(Scene.Find(Divisions + "/SlidersContainer/AddSliderIcon").activeSelf);
            Do($"click {Divisions}/Save");
            Assert.False(Scene.Find(Divisions).activeSelf);
            // The first division (1.016 m) is gone, and the nine drops become fractions of 2.75 m
            // (0.1 → 0.275, …, 0.9 → 2.475), sorted even though 0.9 was dropped before 0.8.
            Assert.Equal(new[] { 0.275f, 0.55f, 0.825f, 1.1f, 1.375f, 1.65f, 1.925f, 2.2f, 2.475f }, MeshCreator.instance.wallProperties[0].division.Select(d => (float)Math.Round(d, 3)));
            Assert.Equal(9, MeshCreator.instance.wallProperties[0].divisionMatIds.Count);
            Assert.Equal(9, SpecRoom("21")["currentRoomDefinition"]["wallProperties"][0]["division"].AsArray().Count);

            Click(2f, 0f);
            Do($"click {Editor}wallOptions/Divisions\ncall {Divisions}/SlidersContainer/AddSliderIcon.set_value 0.95\nclick {Divisions}/Close");
            // A division added and then closed without Save is discarded, so nine remain.
            Assert.Equal(9, MeshCreator.instance.wallProperties[0].division.Count);
            // Closed at ten, the editor opens for a wall of one division with its add slider.
            Click(4f, 2f);
            Do($"click {Editor}wallOptions/Divisions");
            Assert.True(Scene.Find(Divisions + "/SlidersContainer/AddSliderIcon").activeSelf);
        }

        [Fact]
        public void RoomTemplatesLoadAfterTheWarningAreCreatedAndDeletedAndSavedButNotForAGuest()
        {
            Open("21");
            string vanity = Templates + "projectRoomTemplatesContainer/RoomTemplate_Vanity";
            // Loading a template first asks for confirmation in the warning window.
            Do($"click {vanity}");
            Assert.Equal("Loading Vanity", Texts("UIWarningWindow/CenterTitle"));
            Do("click UIWarningWindow/ContinueButton");
            // Continue replaces the room with the 2 m Vanity plan, moves the highlight, and saves
            // the room name and template id.
            Assert.Equal("0,0 2,0 2,2 0,2", Plan);
            Assert.True(Scene.Find(vanity + "/selectionOverlay").activeSelf);
            Assert.False(Scene.Find(Templates + "specRoomTemplatesContainer/RoomTemplate_Washroom/selectionOverlay").activeSelf);
            Assert.Equal(("Vanity", "2"), ((string)SpecRoom("21")["currentRoomDefinition"]["roomName"], (string)SpecRoom("21")["roomTemplate"]["currentRoomId"]));
            Assert.Equal("32-1", (string)SpecRoom("21")["drawingsInstances"][1]["drawingInstanceId"]);
            // Cancel on the warning leaves the Vanity room in place.
            Do($"click {Templates}specRoomTemplatesContainer/RoomTemplate_Washroom\nclick UIWarningWindow/CancelButton");
            Assert.Equal("0,0 2,0 2,2 0,2", Plan);

            // The room as it is becomes a new template, with an id of neither list.
            Do($"click {Templates}NewRoom");
            Assert.Equal("Washroom Room 3", Texts(Templates + "specRoomTemplatesContainer"));
            Assert.True(Scene.Find(Templates + "specRoomTemplatesContainer/RoomTemplate_Room 3/selectionOverlay").activeSelf);
            // The new card takes the next id, 3, which is also stored as lastRoomId.
            Assert.Equal(("Room 3", 3), ((string)SpecRoom("21")["roomTemplate"]["roomDefinition"][1]["roomName"], (int)SpecRoom("21")["roomTemplate"]["lastRoomId"]));

            foreach (string card in new[] { Templates + "specRoomTemplatesContainer/RoomTemplate_Washroom", vanity })
                Do($"mouse 10 10 {card}\nclick {card}/deleteButton");
            Assert.Equal(("Room 3", "Washroom"), (Texts(Templates + "specRoomTemplatesContainer"), Texts(Templates + "projectRoomTemplatesContainer")));
            Assert.Single(SpecRoom("21")["roomTemplate"]["roomDefinition"].AsArray());
            // Deleting from the project list is also written to the project's stored config.
            lock (Store.Gate) Assert.Single(Store.ProjectConfigs["11"]["config"][0]["roomDefinition"].AsArray());

            Do($"click \"{Templates}specRoomTemplatesContainer/RoomTemplate_Room 3/Edit\"\nwait 0.1");
            Assert.Equal("RoomEdit2D", State);

            // IsGuest is static, so it is cleared right after the clicks to keep later tests from
            // running as a guest.
            VsbApplication.IsGuest = true;
            Do($"click {Templates}projectRoomTemplatesContainer/RoomTemplate_Washroom\nclick {Templates}NewRoom");
            VsbApplication.IsGuest = false;
            // A guest gets the guest login pop-up instead of the warning, and no room is added.
            Assert.True(UIGuestLogin.Instance.popUp.activeSelf);
            Assert.False(Scene.Find("UIWarningWindow").activeSelf);
            Assert.Equal("Room 3", Texts(Templates + "specRoomTemplatesContainer"));

            // The project's cards offer no delete when its config names no project.
            lock (Store.Gate) Store.ProjectConfigs["11"]["config"][0]["projectId"] = "";
            Open("21");
            string washroom = Templates + "projectRoomTemplatesContainer/RoomTemplate_Washroom";
            Do($"mouse 10 10 {washroom}");
            Assert.False(Scene.Find(washroom + "/deleteButton").activeSelf);
        }

        [Fact]
        public void CreateMySpaceListsTheFloorPlansAndThePickedOneBecomesANewSpecsRoom()
        {
            Start();
            Do("call StateManager.EnterStateTrigger CreateMySpace\nwait 0.1");
            var plans = Scene.Find("UICreateMySpace/floorPlansContainer").GetComponentsInChildren<UISpaceFloorPlan>();
            Assert.Equal("Single Washroom Corner Washroom Large Washroom", string.Join(" ", plans.Select(p => p.label.text)));
            // The second plan's icon and tooltip both use the plan name.
            Assert.Equal(("Corner Washroom", "Corner Washroom"), (plans[1].Icon.sprite.name, plans[1].labelToolTip.tooltipText));
            // An older plan without material ids gets "none" (-1) for each division's colour.
            Assert.Equal(new[] { -1 }, plans[1].roomDefinitionJson.wallProperties[0].divisionMatIds);

            // Without a session no spec can be made for it.
            string corner = "click \"UICreateMySpace/floorPlansContainer/Corner Washroom\"\nwait 0.1";
            Do(corner);
            // Without a session, choosing a plan leaves the state unchanged.
            Assert.Equal("CreateMySpace", State);
            LogIn();
            Do(corner);
            Assert.Equal(new[] { false, true, false }, plans.Select(p => p.Selection.activeSelf));
            // After login the chosen plan is highlighted and becomes a new spec's six-corner room
            // in 3D, and all three plans become that spec's templates.
            Assert.Equal(("RoomEdit3D", "0,0 4,0 4,2 2,2 2,3.5 0,3.5"), (State, Plan));
            Assert.Equal("Corner Washroom", SpecBuilder.Instance.currentSpec.name);
            Assert.Equal("2", (string)SpecRoom(VsbApplication.Instance.specId)["roomTemplate"]["currentRoomId"]);
            Assert.Equal("Single Washroom Corner Washroom Large Washroom", Texts(Templates + "specRoomTemplatesContainer"));
        }

        [Fact]
        public void AClickedSurfaceOpensItsFinishesAndTakesTheTileOrPaintPicked()
        {
            Open("21");
            var finishes = Scene.Get<UITabsMaterialManager>();
            // Screen point (960, 30) lands on the floor in the 3D view.
            Do("mouse 960 30\npress left\nrelease left\nwait 0.1");
            Assert.Equal(("Floor", "Porcelain White"), (finishes.currentSurface.name, finishes.currentSurface.assignedMaterial.productTitle));
            Assert.Equal((5, 4), (finishes.materialsContainer.childCount, finishes.paintsContainer.childCount));

            Do("click UITabsMaterialManager/Panels/Tiles/materialsContainer/MATERIAL_IMG_Tile_5\ncall UITabsMaterialManager.ShowHighlightedTile\nwait 0.1");
            // Tile 5 gives the floor its colour and floor material id 4. With two rows of five
            // tiles, the list scrolls to 0.
            Assert.Equal(("Black Hexagon", "#1E1E1EFF", 4), (finishes.productTile.text, Player.Scene.Hex(Scene.Find("MeshCreator/Floor").GetComponent<Renderer>().material.color), RoomManager.Instance.currentRoomDefinition.floorMatId));
            Assert.True(finishes.materialHighlight.activeSelf);
            Assert.Equal(0f, finishes.materialsContainerScrollbar.value);

            // Screen point (960, 700) lands on Wall 2.
            Do("mouse 960 700\npress left\nrelease left\nwait 0.1");
            Assert.Equal("Wall 2", finishes.currentSurface.name);
            Assert.False(finishes.paintColourPaletteManager.paintHighlight.activeSelf);
            Do("click UITabsMaterialManager/Paint\nclick UITabsMaterialManager/Panels/Paint/paintsContainer/PAINT_IMG_Tile_2\nwait 0.1");
            // Choosing paint sets the surface colour, clears its material, and moves the highlight
            // from tiles to paint.
            Assert.Equal(("Sage", "#9CAF88FF", null), (finishes.productTile.text, Player.Scene.Hex(finishes.currentSurface.assignedColor), finishes.currentSurface.assignedMaterial));
            Assert.True(finishes.paintColourPaletteManager.paintHighlight.activeSelf);
            Assert.False(finishes.materialHighlight.activeSelf);
            Do("click UITabsMaterialManager/Tiles");
            Assert.Equal(("Paint", true, false), (finishes.productTile.text, Scene.Find("UITabsMaterialManager/Panels/Tiles").activeSelf, Scene.Find("UITabsMaterialManager/Panels/Paint").activeSelf));
        }

        [Fact]
        public void FinishesOfOneRowShowTheirListAtTheTop()
        {
            // Two tiles are removed before the spec opens, so the finishes list built on opening
            // has a single row.
            Scene.Get<UITabsMaterialManager>().materialTiles.RemoveRange(3, 2);
            Open("21");
            Do("mouse 960 30\npress left\nrelease left\nwait 0.1\ncall UITabsMaterialManager.ShowHighlightedTile\nwait 0.1");
            Assert.Equal(1f, Scene.Get<UITabsMaterialManager>().materialsContainerScrollbar.value);
        }

        [Fact]
        public void TheRoomIsSavedAsItIsLeftAndASpecOpenedAgainShowsItsDrawingsCornersAndFinishes()
        {
            Open("21");
            const string card = "UIMySpecManager/drawingsContainer/";
            Assert.Equal(("x 1", "x 1"), (Texts(card + "31/drawingInstanceQuantity"), Texts(card + "32/drawingInstanceQuantity")));
            // The second drawing starts at (2, 0, 0.1), 0.1 m off wall 0.
            Near(new Vector3(2f, 0f, 0.1f), SpecSceneManager.Instance.drawingsInScene[1].transform.position);

            // A drawing dropped on the far wall; the click that drops it opens no finishes.
            Do($"call {card}32.OnClicked\nmouse 700 600\nwait 0\npress left\nrelease left\nwait 0.1");
            Assert.False(Scene.Find("UITabsMaterialManager").activeSelf);
            Vector3 dropped = SpecSceneManager.Instance.drawingsInScene[2].transform.position;
            // A corner in 2D, then Sage on the far wall (now the fourth).
            Do("call UIViews.ToggleViews\nwait 0.1");
            Click(1.5f, 0.05f);
            // Splitting wall 0 adds a wall before the far wall, so the far wall is now index 3
            // when it is clicked at (1200, 700) and painted.
            Do("click " + Editor + "wallOptions/AddPoint\ncall UIViews.ToggleViews\nwait 0.1\nmouse 1200 700\npress left\nrelease left\nwait 0.1");
            Do("click UITabsMaterialManager/Paint\nclick UITabsMaterialManager/Panels/Paint/paintsContainer/PAINT_IMG_Tile_2\nwait 0.1");
            // Painting the wall saves it with −1 as the material id of its first division.
            Assert.Equal(-1, (int)SpecRoom("21")["currentRoomDefinition"]["wallProperties"][3]["divisionMatIds"][0]);

            Open("28");
            // Opening spec 28 clears the drawings of spec 21 from the scene.
            Assert.Empty(SpecSceneManager.Instance.drawingsInScene);
            Open("21");
            // Reopening spec 21 restores the saved corner, the Sage wall, the second copy of
            // drawing 32 and its dropped position.
            Assert.Equal("0,0 1.5,0 4,0 4,3 0,3", Plan);
            Assert.Equal("#9CAF88FF", Player.Scene.Hex(Wall(3).transform.parent.GetComponent<Renderer>().material.color));
            Assert.Equal(("x 1", "x 2"), (Texts(card + "31/drawingInstanceQuantity"), Texts(card + "32/drawingInstanceQuantity")));
            Near(dropped, SpecSceneManager.Instance.drawingsInScene[2].transform.position);
        }

        [Fact]
        public void TheWallLengthsAreRedrawnInTheUnitsChosen()
        {
            Open("21", true);
            Assert.Equal("4m 3m 4m 3m", Texts("UIRoomEditor"));
            Do("call UISettingsManager.OnToggleMetricSystem false");
            // 4 m is 157.48 in, shown as 13' 1", and 3 m is 118.11 in, shown as 9' 10"; toggling
            // back redraws the metric labels.
            Assert.Equal("13' 1\" 9' 10\" 13' 1\" 9' 10\"", Texts("UIRoomEditor"));
            Do("call UISettingsManager.OnToggleMetricSystem true");
            Assert.Equal("4m 3m 4m 3m", Texts("UIRoomEditor"));
        }
    }
}
