/*
 * A MAUI page acts as its own tab bar: five panels share the page, and tapping a tab shows one
 * panel, hides the rest and recolors the tab icons and labels. Each tap handler sets the
 * navigation bar and title, then calls MostrarTab with an index that must match the order of both
 * the panel array and _tabs.
 */
#nullable disable
using MiroLia.Resources.Strings;
using CommunityToolkit.Maui.Behaviors;

namespace MiroLia.Views;

public partial class PortalPage : ContentPage
{
    public Color SelectedTabColor { get; set; } = Color.FromArgb("#FFFFFF");
    public Color UnselectedTabColor { get; set; } = Color.FromArgb("#808080");

    /// <summary>
    /// One entry per tab, in the same order as the panels in MostrarTab; the centre tab has no
    /// label, so its slot is null.
    /// </summary>
    private readonly List<(Image tabIcon, Label? tabLabel)> _tabs;

    public PortalPage()
    {
        InitializeComponent();
        _tabs = new List<(Image, Label?)>
        {
            (imgInicio, lblInicio),
            (imgCalendar, lblCALENDAR),
            (imgEllelio, null),
            (imgPerfilTab, lblPerfil),
            (imgVirtualCard, lblCarne)
        };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    private void ToolbarItem_Clicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new NotificationsViewPage());
    }

    private async void MostrarTab(int index)
    {
        var pages = new View[] { homePage, calendarPage, botPage, profilePage, cardPage };

        for (int i = 0; i < pages.Length; i++)
        {
            if (i == index)
            {
                // Only a hidden panel fades in; tapping the tab already shown skips the fade and
                // just recolors the tabs.
                if (!pages[i].IsVisible)
                {
                    pages[i].Opacity = 0;
                    pages[i].IsVisible = true;
                    await pages[i].FadeTo(1, 300);
                }
            }
            else
            {
                pages[i].IsVisible = false;
            }
        }

        // This runs only after any 300 ms fade ends, so tab colors change after the panel appears;
        // callers do not wait for it.
        UpdateSelectedTab(index);
    }

    private void UpdateSelectedTab(int selectedIndex)
    {
        for (int i = 0; i < _tabs.Count; i++)
        {
            var (icon, label) = _tabs[i];

            // Only icons carrying IconTintColorBehavior are recolored; others keep their color.
            var tint = icon?.Behaviors.OfType<IconTintColorBehavior>().FirstOrDefault();
            if (tint != null)
                tint.TintColor = i == selectedIndex ? SelectedTabColor : UnselectedTabColor;

            if (label != null)
                label.TextColor = i == selectedIndex ? SelectedTabColor : UnselectedTabColor;
        }
    }

    private void OnInicioTapped(object sender, EventArgs e)
    {
        NavigationPage.SetHasNavigationBar(this, true);
        Title = "";
        MostrarTab(0);
    }

    private void OnCalendarioTapped(object sender, EventArgs e)
    {
        NavigationPage.SetHasNavigationBar(this, true);
        Title = AppResources.InstitutionalCalendar;
        MostrarTab(1);
    }

    private async void OnEllelioTapped(object sender, EventArgs e)
    {
        NavigationPage.SetHasNavigationBar(this, false);
        // The panel switches only after both 100 ms scale steps, about 200 ms after the tap, and
        // the title is left unchanged.
        await imgEllelio.ScaleTo(1.2, 100, Easing.CubicOut);
        await imgEllelio.ScaleTo(1.0, 100, Easing.BounceOut);
        MostrarTab(2);
    }

    private void OnPerfilTapped(object sender, EventArgs e)
    {
        NavigationPage.SetHasNavigationBar(this, true);
        Title = AppResources.TabUserInformation;
        MostrarTab(3);
    }

    private void OnCarneTapped(object sender, EventArgs e)
    {
        NavigationPage.SetHasNavigationBar(this, true);
        Title = AppResources.VirtualCardTitle;
        MostrarTab(4);
    }
}
