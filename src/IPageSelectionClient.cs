/// <summary>
/// Receives page changes from a paged view: the page count and which page to show.
/// </summary>
public interface IPageSelectionClient
{
    int NumberOfPages();
    void ShowPage(int i);
}
