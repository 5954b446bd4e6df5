namespace MiroLia.Interfaces;

/// <summary>
/// Pone un contador sobre un ToolbarItem
/// </summary>
public interface IToolbarItemBadgeService
{
    void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
}
