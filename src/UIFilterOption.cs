/*
 * Shows one filter group as a heading with a toggle per value, and turns toggle changes into
 * filter additions and removals on the catalog's search results controller. The firstFilter toggle
 * is both the first option and the template for the rest. Init builds optionsToggle[i] to match
 * filterData.values[i]. The manager uses the silent setters to mirror filter state without
 * starting searches, and GetActiveFilters to read back which values are ticked.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;

public class UIFilterOption : MonoBehaviour
{
    private const bool showDebugLog = false;

    // Top section
    public TextMeshProUGUI FilterTypeDisplay;

    List<Toggle> optionsToggle = new List<Toggle>();
    List<TextMeshProUGUI> optionsText = new List<TextMeshProUGUI>();

    //Proxy for creating new ones. In practice we will just update the text.
    public Toggle firstFilter;
    public TextMeshProUGUI firstFilterLabel;
    public GridLayoutGroup layoutGroup;

    public CategoryFilterResult filterData;

    public async void Init(CategoryFilterResult categoryFilter)
    {
        // A group with no label or no values is blanked and keeps its previous filterData. The
        // label is checked first, so an empty CategoryFilterResult never has its values read.
        if (string.IsNullOrEmpty(categoryFilter.label) == true || categoryFilter.values.Length == 0)
        {
            FilterTypeDisplay.text = string.Empty;
            ClearAllFilterOptions();

            return;
        }

        filterData = categoryFilter;

        FilterTypeDisplay.text = categoryFilter.label;

        ClearAllFilterOptions();

        // The template toggle is reused as option 0 and reset to off; every further value gets a
        // clone under the same parent.
        firstFilter.isOn = false;
        optionsToggle.Add(firstFilter);
        optionsText.Add(firstFilterLabel);

        firstFilterLabel.text = categoryFilter.values[0].label;
        for (int i = 1; i < categoryFilter.values.Length; i++)
        {
            GameObject go = Instantiate(firstFilter.gameObject, firstFilter.transform.parent);
            Toggle newToggle = go.GetComponent<Toggle>();
            TextMeshProUGUI newText = go.GetComponentInChildren<TextMeshProUGUI>();
            optionsToggle.Add(newToggle);
            optionsText.Add(newText);

            newText.text = categoryFilter.values[i].label;
        }

        this.gameObject.SetActive(true);
        layoutGroup.enabled = true;
    }

    /// <summary>
    /// Receives the toggle that changed. Its index picks the matching value, and its current isOn
    /// decides whether that value is added to or removed from the search filters.
    /// </summary>
    public void SetFilter(Toggle selectedToggle)
    {
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (optionsToggle[i] == selectedToggle)
            {
                UISearchFilter.FilterData filter = new UISearchFilter.FilterData();
                filter.filterTypeValue = filterData.value;
                filter.filterTypeLabel = filterData.label;
                filter.selectedFilterLabel = filterData.values[i].label;
                filter.selectedFilterValue = filterData.values[i].value;

                if (selectedToggle.isOn == true)
                    DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchResultsController.AddFilter(filter);
                else
                    DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchResultsController.RemoveFilter(filter);
            }
        }
    }

    /// <summary>
    /// Ticks or unticks the option with a matching value without notifying listeners, so no search
    /// starts; returns false when this group has no such value.
    /// </summary>
    public bool SetFilter(AttributeFilterResult selectedFilter, bool isOn)
    {
        for (int i = 0; i < filterData.values.Length; i++)
        {
            if (filterData.values[i].value == selectedFilter.value)
            {
                optionsToggle[i].SetIsOnWithoutNotify(isOn);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Assigning isOn, unlike SetIsOnWithoutNotify, raises the toggle's value-changed event for
    /// each option with this value.
    /// </summary>
    public void RemoveFilter(string filterValue)
    {
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (filterData.values[i].value == filterValue)
            {
                optionsToggle[i].isOn = false;
            }
        }
    }

    /// <summary>
    /// With triggerNewSearch, each ticked option is unticked with notification and its filter is
    /// also removed from the search controller; otherwise options are unticked silently.
    /// </summary>
    public void DeselectAllFilters(bool triggerNewSearch)
    {
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (optionsToggle[i].isOn == true)
            {
                if (triggerNewSearch == true)
                {
                    optionsToggle[i].isOn = false;
                    UISearchFilter.FilterData filter = new UISearchFilter.FilterData();
                    filter.filterTypeValue = filterData.value;
                    filter.filterTypeLabel = filterData.label;
                    filter.selectedFilterLabel = filterData.values[i].label;
                    filter.selectedFilterValue = filterData.values[i].value;
                    DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchResultsController.RemoveFilter(filter);
                }
                else
                    optionsToggle[i].SetIsOnWithoutNotify(false);
            }
        }
    }

    /// <summary>
    /// Values are cut down to ticked options: three values with only the second ticked leave values
    /// holding that one entry.
    /// </summary>
    public CategoryFilterResult GetActiveFilters()
    {
        // filterData is a shared reference (CategoryFilterResult is a class), so replacing values
        // here also shrinks the stored group data.
        CategoryFilterResult activeFilters = filterData;
        List<AttributeFilterResult> activeFilterValues = new List<AttributeFilterResult>();
        for (int i = 0; i < optionsToggle.Count; i++)
        {
            if (optionsToggle[i].isOn == true)
            {
                activeFilterValues.Add(filterData.values[i]);
            }
        }

        activeFilters.values = activeFilterValues.ToArray();

        return activeFilters;
    }

    /// <summary>
    /// Starts at index 1, so the clones are destroyed but the firstFilter template survives for the
    /// next Init.
    /// </summary>
    void ClearAllFilterOptions()
    {
        for (int i = 1; i < optionsToggle.Count; i++)
        {
            Destroy(optionsToggle[i].gameObject);
        }
        optionsToggle.Clear();
        optionsText.Clear();
    }
}
