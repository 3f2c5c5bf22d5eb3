/*
 * Builds one floor-plan entry in a list of room layouts. Init turns the room's JSON into a
 * RoomDefinition, resolves the floor and ceiling materials by ID through the material tab manager,
 * and asks RoomManager for a copy with a thumbnail. It then fills in the label, the tooltip and
 * the icon. A click reports this entry to the UICreateMySpace manager, which can call SetSelection
 * to show or hide the selection marker. Init must run before OnClick, because the manager
 * reference is stored only there.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UISpaceFloorPlan : MonoBehaviour
{
    public Image Icon; 
    public Image IconBG;
    public TextMeshProUGUI label;
    public UITooltipController labelToolTip;

    public GameObject Selection; 

    UICreateMySpace createMySpaceManager;

    [Space(10)]
    public RoomDefinitionJson roomDefinitionJson;
    public SpecSceneModel.RoomModel roomTemplate;

    RoomDefinition roomDef;

    public async Task Init(UICreateMySpace manager, RoomDefinitionJson roomDefJson, SpecSceneModel.RoomModel roomTemplate)
    {
        this.createMySpaceManager = manager; 

        this.roomDefinitionJson = roomDefJson;
        this.roomTemplate = roomTemplate; 

        List<WallProperties> walls = new List<WallProperties>();
        foreach (var json in roomDefJson.wallProperties)
        {
            // When a wall stores no material IDs, one -1 is added per division colour so both
            // lists have the same length, e.g. 3 colours give [-1, -1, -1]. This writes into the
            // JSON object itself, which is also kept in roomDefinitionJson.
            if (json.divisionMatIds.Count == 0)
            {
                json.divisionMatIds = new List<int>(); 
                for (int i = 0; i < json.divisionColor.Count; ++i)
                    json.divisionMatIds.Add(-1);
            }
            walls.Add(new WallProperties(json));
        }

        //create room definition 
        var ceilingMatTile = roomDefJson.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefJson.ceilingMatId) : null ; 
        // The floor tile is looked up even for a negative ID; GetMaterialTile returns null when no
        // tile has that ID.
        var floorMatTile = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefJson.floorMatId); 

        roomDef = new RoomDefinition(
            roomDefJson.roomName,
            walls,
            roomDefJson.roomId,
            roomDefJson.ceilingMat,
            ceilingMatTile,
            roomDefJson.ceilingMatId,
            floorMatTile,
            roomDefJson.floorMatId,
            roomDefJson.wallThickness,
            roomDefJson.ceilingHeight,
            roomDefJson.snappingValue,
            null);

        var defaultRoom = RoomManager.Instance.currentRoomTemplate;
        // The thumbnail request starts only after the current frame has reached its end.
        await new WaitForEndOfFrame();

        // roomDef is replaced by the returned definition, and the icon below is read from that
        // copy.
        roomDef = await RoomManager.Instance.GetRoomDefinitionWithThumbnail(roomDef);
        //set label
        label.text = roomDefJson.roomName;
        labelToolTip.tooltipText = roomDefJson.roomName;
        //set icon
        Icon.sprite = roomDef.icon; 
        Icon.color = Color.white; 

    }    

    public void OnClick()
    {
        createMySpaceManager.SelectFloorPlan(this); 
    }

    public void SetSelection(bool show)
    {
        Selection.SetActive(show);
    }
}
