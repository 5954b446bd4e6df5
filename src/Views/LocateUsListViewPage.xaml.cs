/*
 * Shows a list of three localized locations and, when one is tapped, opens the device's map app
 * with driving directions to fixed coordinates for that row. The constructor fills Items with
 * RowIds 1 to 3 and binds it to the list. Handle_ItemTapped maps the tapped row's RowId to a
 * coordinate pair and passes it to NavigateTo, which wraps Map.OpenAsync. If the map can't be
 * opened, the page shows a localized alert instead of letting the exception escape.
 */
using MiroLia.Models;
using System.Collections.ObjectModel;

namespace MiroLia.Views;

public partial class LocateUsListViewPage : ContentPage
{
	public ObservableCollection<ListViewClass> Items { get; set; }
	public LocateUsListViewPage()
	{
		InitializeComponent();
        Title = MiroLia.Resources.Strings.AppResources.LocateArea;
        LocateMessageLbl.Text = MiroLia.Resources.Strings.AppResources.LocateViewMessage;

        // The RowId values here must match the case labels in Handle_ItemTapped. RowText is the
        // row's title and RowDetail its description.
        Items = new ObservableCollection<ListViewClass>
        {
            new ListViewClass { RowId = 1, RowText = MiroLia.Resources.Strings.AppResources.SanPedroCenter, RowDetail = MiroLia.Resources.Strings.AppResources.CampusSanPedroDirection },
            new ListViewClass { RowId = 2, RowText = MiroLia.Resources.Strings.AppResources.HerediaCenter, RowDetail = MiroLia.Resources.Strings.AppResources.CampusHerediaDirection },
            new ListViewClass { RowId = 3, RowText = MiroLia.Resources.Strings.AppResources.PostgraduateCenter, RowDetail = MiroLia.Resources.Strings.AppResources.CentroPosgradosDirection },
        };

		MyListView.ItemsSource = Items;
	}

    private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // The tap event can arrive with no item, so there is nothing to look up.
        if (e.Item == null)
        {
            return;
        }

        int selectedItemID = ((ListViewClass)e.Item).RowId;
        // Each case passes a latitude, then a longitude, then the label the map app shows. Any
        // RowId without a case falls through to a generic error alert.
        switch (selectedItemID)
        {
            case 1:
                try
                {
                    await NavigateTo(9.933579772873717, -84.03476353952485, "Northwind University");
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", MiroLia.Resources.Strings.AppResources.ErrorOpeningLocations, "Ok");
                }
                break;
            case 2:
                try
                {
                    await NavigateTo(9.997917966996287, -84.12220574685838, "Northwind University");
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", MiroLia.Resources.Strings.AppResources.ErrorOpeningLocations, "Ok");
                }
                break;
            case 3:
                try
                {
                    await NavigateTo(9.93628861943671, -84.05079721974691, "Northwind University Graduate Center");
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", MiroLia.Resources.Strings.AppResources.ErrorOpeningLocations, "Ok");
                }
                break;
            default:
                await DisplayAlert("Error", MiroLia.Resources.Strings.AppResources.ErrorHandlingUserAction, "Ok");
                break;
        }

        ((ListView)sender).SelectedItem = null;
    }


    /// <summary>
    /// Exceptions from Map.OpenAsync are not caught here. They reach the caller, whose catch blocks
    /// turn them into an alert.
    /// </summary>
    public async Task NavigateTo(double latitude, double longitude, string name)
    {
        var location = new Microsoft.Maui.Devices.Sensors.Location(latitude, longitude);
        var options = new Microsoft.Maui.ApplicationModel.MapLaunchOptions
        {
            Name = name,
            NavigationMode = Microsoft.Maui.ApplicationModel.NavigationMode.Driving
        };
        await Microsoft.Maui.ApplicationModel.Map.OpenAsync(location, options);
    }

}
