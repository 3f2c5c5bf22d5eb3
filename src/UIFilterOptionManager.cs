/*
 * Builds the product catalog's filter groups and keeps them in sync: a fixed "Has Visuals" group,
 * a Manufacturer group derived from the last search results, and one group per category filter
 * result. Init recreates the category groups from the shared attributeFilter template.
 * InitBrandFilters recomputes brand options after a search. ValidateFilters, ResetFilters and
 * RemoveFilter push the search controller's filter list back onto the toggles silently. The
 * visuals and brand groups are reused across Init calls, while category groups are destroyed and
 * rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using DORRATEC;
using VSBCommon.Remote.Types;
using System.Linq;
using UI = UnityEngine.UI;

public class UIFilterOptionManager : MonoBehaviour
{
    private const bool showDebugLogs = false;

    // Controller for initilizing filter options
    public UIFilterOption brandFilter = default;
    /// <summary>
    /// Created on first use from the attributeFilter template. It is not re-added to filterGroups
    /// after Init clears that list, so several methods also handle it directly.
    /// </summary>
    UIFilterOption vsbDataFilter;
    public UIFilterOption attributeFilter = default;

    public UI.VerticalLayoutGroup vlg;

    /// <summary>
    /// Searched by ValidateFilters and RemoveFilter by filter type value; InitBrandFilters adds
    /// brandFilter to it.
    /// </summary>
    List<UIFilterOption> filterGroups = new List<UIFilterOption>();

    public void Init(bool productSearch, CategoryFilterResult[] filterResults = null, bool skipSearch = false)
    {
        // Destroys the category groups but keeps the brand and visuals groups, then empties the
        // list.
        if (filterGroups != null)
        {
            for (int i = 0; i < filterGroups.Count; i++)
            {
                if (filterGroups[i] != brandFilter && filterGroups[i] != vsbDataFilter)
                    Destroy(filterGroups[i].gameObject);
            }
            filterGroups.Clear();
        }

        EnsureVsbDataFilterIsOn();

        // skipSearch ticks the visuals option without raising its change event.
        if (skipSearch == true)
        {
            vsbDataFilter.firstFilter.SetIsOnWithoutNotify(true);
        }

        if(filterResults != null)
        {
            for (int i = 0; i < filterResults.Length; i++)
            {
                // Each category result gets its own clone of the attributeFilter template under
                // the same parent.
                GameObject go = Instantiate(attributeFilter.gameObject, attributeFilter.transform.parent);
                UIFilterOption option = go.GetComponent<UIFilterOption>();
                go.SetActive(true);
                option.Init(filterResults[i]);
                filterGroups.Add(option);
            }
        }

        RefreshLayout();
    }

    /// <summary>
    /// Makes sure the visuals group exists, is active and sits first among its siblings. The first
    /// call creates it with a single option; later calls only show and reorder it.
    /// </summary>
    private void EnsureVsbDataFilterIsOn()
    {
        if (vsbDataFilter != null)
        {
            vsbDataFilter.gameObject.SetActive(true);
            vsbDataFilter.gameObject.transform.SetAsFirstSibling();
            RefreshLayout();
            return;
        }

        GameObject go = Instantiate(attributeFilter.gameObject, attributeFilter.transform.parent);
        vsbDataFilter = go.GetComponent<UIFilterOption>();
        go.SetActive(true);
        CategoryFilterResult filterResult = new CategoryFilterResult();
        filterResult.label = "Has Visuals";
        filterResult.value = "vsbData";
        filterResult.values = new AttributeFilterResult[] { new AttributeFilterResult() { value = "Show Vsb Data", label = "Show only options with visuals" } };
        vsbDataFilter.Init(filterResult);

        filterGroups.Add(vsbDataFilter);
        vsbDataFilter.gameObject.transform.SetAsFirstSibling();
        RefreshLayout();
    }

    public void InitBrandFilters()
    {
        //Store values so we can iterate over it in the last step
        CategoryFilterResult oldFilter = brandFilter.GetActiveFilters();
        
        //Reset my values because we're recalculating it based on values we received from the controller
        brandFilter.Init(new CategoryFilterResult());

        //AttributeFilterResults list to store AttributeFilterResults that contain a unique brand label
        List<AttributeFilterResult> uniqueBrand = new List<AttributeFilterResult>();

        // Non-null series results mean the last search was a series search; otherwise every
        // product array of the last product search is scanned. The earlier Init with an empty
        // result takes the blank path, removing old clones but leaving oldFilter's object intact.
        SeriesResult[] seriesResults = DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult;

        if (seriesResults != null) //Series Search
        {

            //Make a list of products that have a unique brand (remove any product that's brand has been seen before)
            for (int i = 0; i < seriesResults.Length; i++)
            {
                // Keeps the first entry for each brand string, compared exactly, so "A" and "a"
                // stay separate options, in order of first appearance.
                if (uniqueBrand.FindAll(x => x.value == seriesResults[i].brand).Count == 0)
                {
                    AttributeFilterResult newBrand = new AttributeFilterResult();
                    newBrand.value = seriesResults[i].brand;
                    newBrand.label = seriesResults[i].brand;

                    uniqueBrand.Add(newBrand);
                }
            }
        }
        else //Product Search
        {
            foreach (ProductResult[] products in DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastProductSearchResult.Values)
            {
                //Make a list of products that have a unique brand (remove any product that's brand has been seen before)
                for (int i = 0; i < products.Length; i++)
                {
                    if (uniqueBrand.FindAll(x => x.value == products[i].brand).Count == 0)
                    {
                        AttributeFilterResult newBrand = new AttributeFilterResult();
                        newBrand.value = products[i].brand;
                        newBrand.label = products[i].brand;

                        uniqueBrand.Add(newBrand);
                    }
                }
            }
        }

        CategoryFilterResult brandResult = new CategoryFilterResult();
        brandResult.label = "Manufacturer";
        brandResult.value = "brand";
        brandResult.values = uniqueBrand.ToArray();

        // This replaces brandFilter's data, while oldFilter still holds the previous object, whose
        // values were already cut down to the ticked brands.
        brandFilter.Init(brandResult);

        if (filterGroups.Contains(brandFilter) == false)
        {
            filterGroups.Add(brandFilter);
        }

        //Use the cached values to set checkmarks on items that were previously active
        for (int i = 0; i < oldFilter.values.Length; i++)
        {
            // Re-ticks earlier ticked brands that are still present. Example: with B ticked before
            // and new brands A, B, C, only B is ticked again; a ticked brand missing from the new
            // results is dropped because SetFilter finds no match.
            brandFilter.SetFilter(oldFilter.values[i], true);
        }

        // Receives seriesResults, which is null when the last search was a product search.
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.SortByBrand(seriesResults);

        RefreshLayout();
    }

    /// <summary>
    /// Mirrors the controller's filter list onto the toggles. All groups are first unticked
    /// silently; then each filter is re-ticked in the group whose value equals its filterTypeValue,
    /// with "brand" and "vsbData" routed to their fixed groups.
    /// </summary>
    public void ValidateFilters(List<UISearchFilter.FilterData> filters)
    {
        // Turn off all filters, we're going to turn them back on here
        for (int i = 0; i < filterGroups.Count; i++)
        {
            filterGroups[i].DeselectAllFilters(false);
        }

        brandFilter.DeselectAllFilters(false);

        if(vsbDataFilter != null)
        {
            vsbDataFilter.DeselectAllFilters(false);
        }

        for (int i = 0; i < filters.Count; i++)
        {
            AttributeFilterResult newFilter = new AttributeFilterResult();

            newFilter.label = filters[i].selectedFilterLabel;
            newFilter.value = filters[i].selectedFilterValue;

            if (filters[i].filterTypeValue == "brand")
            {
                if(brandFilter.SetFilter(newFilter, true) == false)
                {
                    brandFilter.SetFilter(newFilter, true);
                }
            }
            else if (filters[i].filterTypeValue == "vsbData")
            {
                // The visuals group may not exist yet, so it is created before its single option
                // is ticked.
                EnsureVsbDataFilterIsOn();
                vsbDataFilter.firstFilter.SetIsOnWithoutNotify(true);
            }
            else
            {
                UIFilterOption optionScript = filterGroups.Find(x => x.filterData.value == filters[i].filterTypeValue);
                optionScript.SetFilter(newFilter, true);
            }
        }
    }

    /// <summary>
    /// Unticks every option silently and leaves the search controller's filters as they are.
    /// </summary>
    public void ResetFilters()
    {
        for (int i = 0; i < filterGroups.Count; i++)
        {
            filterGroups[i].DeselectAllFilters(false);
        }

        brandFilter.DeselectAllFilters(false);

        if (vsbDataFilter != null)
        {
            vsbDataFilter.DeselectAllFilters(false);
        }
    }

    public void RemoveFilter(UISearchFilter.FilterData filterData)
    {
        // Visuals removal goes straight to vsbDataFilter, because after Init that group can be
        // missing from filterGroups.
        if (filterData.filterTypeValue == "vsbData")
        {
            vsbDataFilter.RemoveFilter(filterData.selectedFilterValue);
            return;
        }

        for (int i = 0; i < filterGroups.Count; i++)
        {
            if (filterGroups[i].filterData.value == filterData.filterTypeValue)
            {
                filterGroups[i].RemoveFilter(filterData.selectedFilterValue);
            }
        }
    }

    public void ResetFiltersToDefault()
    {
        DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchResultsController.SetDefaultFilters();
    }

    /// <summary>
    /// Switches the vertical layout group off and back on after a one-second wait; being async
    /// void, callers carry on at once without waiting.
    /// </summary>
    async void RefreshLayout()
    {
        vlg.enabled = false;
        await new WaitForSeconds(1f);
        vlg.enabled = true;
    }
}
