using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using DORRATEC;
using VSBCommon.Remote.Types;

/// <summary>
/// The options tab of the product panel: the values of each option of the series, one of which
/// can be picked per option. The picks find the matching products through the API, which also
/// answers which values still fit the other picks; the others are greyed out.
/// </summary>
public class UISearchResultOptionsManager : MonoBehaviour
{
    public GameObject loadingPanel;
    public Transform optionsContainer;
    /// <summary>
    /// A heading naming an option: a text.
    /// </summary>
    public GameObject attributeNamePrefab;
    public GameObject attributeTogglePrefab;

    private SeriesResult series;
    private SeriesAttributeData[] attributes = new SeriesAttributeData[0];
    private List<UIAttributeToggle> toggles = new List<UIAttributeToggle>();
    private List<GameObject> items = new List<GameObject>();

    /// <summary>
    /// An option with one value starts picked, as does the value of the product being replaced.
    /// The panel then shows the product the picks give.
    /// </summary>
    public void DisplayProductOptions(SeriesAttributeData[] attributes, SeriesResult series, ProductResult[] products, ProductResult productToReplace)
    {
        this.series = series;
        this.attributes = attributes;
        items.ForEach(item => Destroy(item));
        items.Clear();
        toggles.Clear();

        foreach (SeriesAttributeData attribute in attributes)
        {
            GameObject heading = Instantiate(attributeNamePrefab, optionsContainer);
            heading.GetComponentInChildren<TextMeshProUGUI>().text = attribute.name;
            items.Add(heading);
            string replacedValue = productToReplace?.GetAttributeData().FirstOrDefault(a => a.key == attribute.key)?.value;
            foreach (SeriesAttributeDataOptions option in attribute.values)
            {
                UIAttributeToggle toggle = Instantiate(attributeTogglePrefab, optionsContainer).GetComponent<UIAttributeToggle>();
                toggle.Init(attribute, option, attribute.values.Length == 1 || option.value == replacedValue, this);
                toggles.Add(toggle);
                items.Add(toggle.gameObject);
            }
        }
        OptionChanged(null);
    }

    /// <summary>
    /// Picking a value drops the other pick of its option; the prompt stays until every required
    /// option is picked.
    /// </summary>
    public void OptionChanged(UIAttributeToggle changed)
    {
        if (changed != null && changed.toggle.isOn)
            toggles.FindAll(t => t != changed && t.Attribute == changed.Attribute).ForEach(t => t.toggle.SetIsOnWithoutNotify(false));

        UIRightProductResultDisplay display = UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay;
        display.ShowSelectProductPrompt(attributes.Any(a => a.require && !toggles.Any(t => t.Attribute == a && t.toggle.isOn)));
        display.UpdateProductDisplay();
    }

    public UIAttributeToggle[] GetAttributeTogglesThatAreOn(bool isOn)
    {
        return toggles.Where(t => t.toggle.isOn == isOn).ToArray();
    }

    /// <summary>
    /// Empty when no product fits or the call fails.
    /// </summary>
    public async Task<ProductResult[]> GetProductsBasedOnOptionsSelected(UIAttributeToggle[] selectedToggles)
    {
        SeriesAttributeData[] chosen = selectedToggles.GroupBy(t => t.Attribute).Select(g => new SeriesAttributeData
        {
            id = g.Key.id, key = g.Key.key, name = g.Key.name, isOption = g.Key.isOption, require = g.Key.require,
            values = g.Select(t => t.Option).ToArray()
        }).ToArray();
        MatchProductResult match = await UIManager.Instance.remoteDataService.MatchProductAsync(series.id.ToString(), chosen);
        if (match == null) return new ProductResult[0];

        SeriesAttributeData[] open = match.MatchProductAttributes() ?? new SeriesAttributeData[0];
        foreach (UIAttributeToggle toggle in toggles)
        {
            SeriesAttributeData openValues = open.FirstOrDefault(a => a.key == toggle.Attribute.key);
            toggle.toggle.interactable = openValues == null || openValues.values.Any(v => v.value == toggle.Option.value);
        }
        return match.product ?? new ProductResult[0];
    }
}
