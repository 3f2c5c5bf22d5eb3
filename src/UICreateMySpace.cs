using System.Collections.Generic;
using DORRATEC;
using DORRATEC.NetworkService;
using UnityEngine;
using VSBCommon.Remote.Types;

/// <summary>
/// The Create My Space screen: the floor plans that ship with the program (Resources/FloorPlans),
/// one entry each; picking one starts a new spec whose room it is.
/// </summary>
public class UICreateMySpace : MonoBehaviour
{
    public Transform floorPlansContainer;
    public GameObject floorPlanPrefab;

    private List<UISpaceFloorPlan> floorPlans = new List<UISpaceFloorPlan>();

    public static SpecVSBConfigTemplateContainer LoadFloorPlans()
    {
        return JsonUtility.FromJson<SpecVSBConfigTemplateContainer>(Resources.Load<TextAsset>("FloorPlans").text);
    }

    public async void Init()
    {
        foreach (UISpaceFloorPlan floorPlan in floorPlans)
        {
            Destroy(floorPlan.gameObject);
        }
        floorPlans.Clear();
        foreach (SpecVSBConfigResponse template in LoadFloorPlans().vsbConfigs)
        {
            foreach (RoomDefinitionJson room in template.config.roomTemplate.roomDefinition)
            {
                UISpaceFloorPlan floorPlan = Instantiate(floorPlanPrefab, floorPlansContainer).GetComponent<UISpaceFloorPlan>();
                floorPlan.name = room.roomName;
                floorPlans.Add(floorPlan);
                await floorPlan.Init(this, room, template.config.roomTemplate);
            }
        }
    }

    /// <summary>
    /// Marks the floor plan, creates a spec named after it whose room config holds it (with the
    /// other plans of its set as templates) and opens that spec's room.
    /// </summary>
    public async void SelectFloorPlan(UISpaceFloorPlan floorPlan)
    {
        floorPlans.ForEach(f => f.SetSelection(f == floorPlan));
        SpecResult spec = await RemoteDataService.Instance.CreateNewSpecAsync(floorPlan.roomDefinitionJson.roomName);
        SpecSceneModel scene = new SpecSceneModel(spec?.id.ToString());
        scene.roomTemplate = floorPlan.roomTemplate;
        scene.roomTemplate.currentRoomId = floorPlan.roomDefinitionJson.roomId;
        scene.currentRoomDefinition = floorPlan.roomDefinitionJson;
        if (spec == null || !await RemoteDataService.Instance.SaveSpecVSBConfigAsync(scene.specId, scene))
        {
            Debug.LogError("The space could not be created");
            return;
        }
        VsbApplication.Instance.specId = scene.specId;
        StateManager.Instance.EnterStateTrigger(VSBState.InitializeRoomEdit3D);
    }
}
