/*
 * Click handler for a material tile; it passes its tile to the manager assigned when
 * PopulateContainerWithMaterials created it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITileSelector : MonoBehaviour
{
    public MaterialTileObject materialTileObject;    
    public UITabsMaterialManager uiTabsMaterialManager;

    public void SelectedTile()
    {
        uiTabsMaterialManager.SelectMaterialTile(materialTileObject);
    }
}
