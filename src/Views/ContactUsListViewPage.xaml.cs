using MiroLia.Models;
using MiroLia.Resources.Strings;
using System.Collections.ObjectModel;

namespace MiroLia.Views;

public partial class ContactUsListViewPage : ContentPage
{ 
    public ObservableCollection<ListViewClass> Items { get; set; }

    public ContactUsListViewPage()
    {
        InitializeComponent();
        Title = AppResources.ContactUsLbl;

        LightModeOption();
    }

    private void LightModeOption()
    {
        Items = new ObservableCollection<ListViewClass>
         {
             new ListViewClass { RowId = 1, ImageName = "ws_log_in.png", RowText = "Whatsapp", RowDetail = AppResources.WSDescription },
             new ListViewClass { RowId = 2, ImageName = "fb_log_in.png", RowText = "Facebook", RowDetail = AppResources.FBDescription },
             new ListViewClass { RowId = 3, ImageName = "ig_log_in.png", RowText = "Instagram", RowDetail = AppResources.IGDescription },
         };

        MyListView.ItemsSource = Items;
    }

    // Evento que se ejecuta cuando se tappea un item de una fila 
    private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // No hacer nada si el elemento es nulo
        if (e.Item == null)
        {
            return;
        }

        // Realizar las acciones necesarias, dependiendo del número de fila del elemento cliqueado
        switch (((ListViewClass)e.Item).RowId)
        {
            case 1:
                try
                {
                    // Prefilled WhatsApp chat: the text must stay percent-encoded, as new Uri
                    // fails on characters that are invalid in a URI, such as raw spaces in some
                    // cases.
                    var whatsappLaunchUrl = "whatsapp://send?phone=+50600000000&text=Buenas%20me%20gustaria%20que%20me%20ayuden%20con:";
                    // Throws when no app can handle the whatsapp scheme, for example when WhatsApp
                    // is not installed, so the catch below shows a message instead of crashing.
                    await Launcher.OpenAsync(new Uri(whatsappLaunchUrl));
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", AppResources.OpenWSErrorLbl, "Ok");
                }
                break;

            case 2:
                // OpenAsync is not awaited here, so a failure to open the page is not caught or
                // reported to the user.
                OpenBrowser(new Uri("https://es-la.facebook.com/examplecampus"));
                break;

            case 3:
                OpenBrowser(new Uri("https://www.instagram.com/examplecampus"));
                break;

            // Reached for a RowId with no case, including the default 0 of an item created without
            // one.
            default:
                // A este punto no se debe llegar, porque cado elemento nuevo debe tener su numero de fila definido en el método LightModeOption para que no se le asigne 0 al cargarlo
                await DisplayAlert("Error", AppResources.ErrorHandlingUserAction, "Ok");
                break;
        }

        ((ListView)sender).SelectedItem = null;

    }

    /// <summary>
    /// Returns before the launch finishes; any exception stays inside the discarded task.
    /// </summary>
    public void OpenBrowser(Uri uri)
    {
        Launcher.OpenAsync(uri);
    }
}
