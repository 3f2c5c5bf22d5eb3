/// <summary>
/// The one masters tab; the manager shows it for the master it opens and hides it on close.
/// </summary>
public class UIMastersSelectionTab : UISpecSelectionTab
{
    public override void OnCloseButton()
    {
        uiSpecSelectionManager.OnCloseMastersButton(tabSearchId);
    }

    public override void OnSelected(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        uiSpecSelectionManager.SelectProject(tabSearchId, tabName.text, specs, true, true);
    }
}
