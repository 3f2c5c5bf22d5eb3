/*
 * Shows one search filter as its type label, a fixed glyph and the selected value, with tags
 * stripped from that value, and asks the catalog's search results controller to remove its filter
 * data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Ookii.Dialogs;
using DORRATEC;

public class UISearchFilter : MonoBehaviour
{
    public TextMeshProUGUI filter;
    public FilterData filterData;

    public Image[] imagesToActiave;

    /// <summary>
    /// Pairs a filter type's value and label with the selected value and label; ClearValue empties
    /// the selected pair.
    /// </summary>
    public class FilterData
    {
        public string filterTypeValue;
        public string filterTypeLabel;
        public string selectedFilterValue;
        public string selectedFilterLabel;



    }

    public void ClearValue()
    {
        filterData.selectedFilterLabel = string.Empty;
        filterData.selectedFilterValue = string.Empty;
        filter.text = filterData.filterTypeLabel + " \uF054";
    }

    public void SetText(FilterData selectedFilter)
    {
        // Stores the passed object itself and strips its label in place, so the caller's instance
        // also holds the cleaned label.
        this.filterData = selectedFilter;
        selectedFilter.selectedFilterLabel = RemoveRichText(selectedFilter.selectedFilterLabel);
        filter.text = filterData.filterTypeLabel + " \uF054 " + filterData.selectedFilterLabel;
    }

    public void SetText(string searchValue)
    {
        
        // A typed search value becomes both the selected value and its label.
        this.filterData.selectedFilterValue = RemoveRichText(searchValue);
        this.filterData.selectedFilterLabel = filterData.selectedFilterValue;
        filter.text = filterData.filterTypeLabel + " \uF054 " + filterData.selectedFilterLabel  ;

    }

    /// <summary>
    /// Drops every character from a '&lt;' through the next '&gt;', and an unclosed '&lt;' drops
    /// the rest. For example, "&lt;b&gt;Red&lt;/b&gt; LED" gives "Red LED" and "a&lt;b" gives "a".
    /// A '&gt;' outside a tag is kept, and null or empty input gives an empty string.
    /// </summary>
    private string RemoveRichText(string originalText)
    {
        if (string.IsNullOrEmpty(originalText)) return "";

        string filteredText = "";
        bool insideTag = false;

        foreach (char character in originalText)
        {
            if (insideTag)
            {
                if (character == '>')
                {
                    insideTag = false;
                }
            }
            else
            {
                if (character == '<')
                {
                    insideTag = true;
                }
                else
                {
                    filteredText += character;
                }
            }
        }

        return filteredText;
    }

    public void SetUpImages()
    {
        if (imagesToActiave == null || imagesToActiave.Length == 0) return;

        for (int i = 0; i < imagesToActiave.Length; i++)
        {
            imagesToActiave[i].enabled = true;
        }
    }

    public void RemoveFilter()
    {
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.RemoveFilter(this.filterData);
    }

  
}
