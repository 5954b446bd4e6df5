/*
 * Shows a list of two campuses and, when a row is tapped, opens a map page for that campus. The
 * constructor fills Items with rows whose RowId the tap handler maps to a campus code: 1 gives
 * "SP" and 2 gives "H". The handler then chooses the Android map page or the other page type,
 * passing on the login flag given at construction. A failure while opening the page shows a
 * localized alert instead of reaching the caller.
 */
using MiroLia.Models;
using MiroLia.Resources.Strings;
using System.Collections.ObjectModel;

namespace MiroLia.Views
{
    public partial class UniversityMapListViewPage : ContentPage
    {
        public ObservableCollection<ListViewClass> Items { get; set; }
        /// <summary>
        /// Stored only so it can be passed unchanged to whichever map page is opened.
        /// </summary>
        bool _loggin;

        public UniversityMapListViewPage(bool loggin)
        {
            InitializeComponent();
            _loggin = loggin;
            Title = AppResources.UniversityMapLbl;
            LocateMessageLbl.Text = AppResources.SelectCampus;
            // Each RowId here must match a case in Handle_ItemTapped; a row without a matching
            // case falls to the default error alert.
            Items = new ObservableCollection<ListViewClass>
            {
                new ListViewClass(){RowId = 1, RowText = AppResources.SanPedroCenter},
                new ListViewClass(){RowId = 2, RowText = AppResources.HerediaCenter},
            };

            MyListView.ItemsSource = Items;
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap with no item returns early, so the selection-clearing step after the switch is
            // skipped too.
            if (e.Item == null)
                return;

            var item = (ListViewClass)e.Item;

            // After the switch, the list's selected item is set back to null, which clears the row
            // highlight.
            switch (item.RowId)
            {
                case 1:
                    try
                    {
                        // Any platform other than Android, not only iOS, gets the iOS page type.
                        if (IsAndroid())
                        {
                            await Navigation.PushAsync(new UniversityMapViewPage("SP", _loggin));
                        }
                        else
                        {
                            await Navigation.PushAsync(new UniversityMapViewPageiOS("SP", _loggin));
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text is not shown; the user sees a generic
                        // message.
                        await DisplayAlert("Error", AppResources.ErrorOpeningLocations, "Ok");
                    }
                    break;

                case 2:
                    try
                    {
                        if (IsAndroid())
                        {
                            await Navigation.PushAsync(new UniversityMapViewPage("H", _loggin));
                        }
                        else
                        {
                            await Navigation.PushAsync(new UniversityMapViewPageiOS("H", _loggin));
                        }
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Error", AppResources.ErrorOpeningLocations, "Ok");
                    }
                    break;

                default:
                    await DisplayAlert("Error", AppResources.ErrorHandlingUserAction, "Ok");
                    break;
            }

            ((ListView)sender).SelectedItem = null;
        }

        bool IsAndroid()
        {
            return DeviceInfo.Current.Platform == DevicePlatform.Android;
        }
    }
}
