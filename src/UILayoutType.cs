using TMPro;
using UnityEngine;
using VSBCommon.Remote.Types;

/// <summary>
/// One layout card of the explore screen, a spec of the chosen facility; clicking it selects it.
/// </summary>
public class UILayoutType : MonoBehaviour
{
    public TextMeshProUGUI Label = default;
    public GameObject Selection = default;

    UIExploreVsb exploreVSBManager = default;

    public SpecResult Spec { get; private set; }

    public void Init(SpecResult spec, UIExploreVsb exploreVSBManager)
    {
        Spec = spec;
        this.exploreVSBManager = exploreVSBManager;
        Label.text = spec.name;
    }

    public void OnLayoutTypeClicked()
    {
        exploreVSBManager.SelectLayout(this);
    }

    public void SetSelection(bool show)
    {
        Selection.SetActive(show);
    }
}
