/*
 * Builds a tappable list of library resources and routes each tap by the row's display text.
 * LightModeOption fills Items and binds it to MyListView, called from the constructor once
 * InitializeComponent has created the list. Handle_ItemTapped compares the tapped row's RowText
 * against fixed labels: most pass a web address to the ILibraryPageInterface service resolved
 * through DependencyService, one opens the thesis search page, and any other label shows an error
 * alert.
 */
using System.Collections.ObjectModel;
using MiroLia.Interfaces;
using MiroLia.Models;

namespace MiroLia.Views;

public partial class LibrariesListViewPage : ContentPage
{
    public ObservableCollection<ListViewClass> Items { get; set; }

    public LibrariesListViewPage()
    {
        // Must come before LightModeOption, because MyListView is only assigned by
        // InitializeComponent.
        InitializeComponent();

        LightModeOption();
    }

    private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // A null item returns at once, so the selection reset at the end is skipped.
        if (e.Item == null)
        {
            return;
        }

        var item = (ListViewClass)e.Item;

        // Matching is by exact display text, so renaming a RowText in LightModeOption without
        // changing its case here sends that row to the error alert.
        switch (item.RowText)
        {
            case "EBSCO":
                DependencyService.Get<ILibraryPageInterface>().ExecuteCommand("https://app.university.example/servicios-virtuales/ebsco.php");
                break;
            case "e-Libro":
                DependencyService.Get<ILibraryPageInterface>().ExecuteCommand("https://app.university.example/servicios-virtuales/elibro.php");
                break;
            case "Master Lex":
                DependencyService.Get<ILibraryPageInterface>().ExecuteCommand("https://app.university.example/servicios-virtuales/master_lex.php");
                break;
            case "Tirant":
                DependencyService.Get<ILibraryPageInterface>().ExecuteCommand("https://app.university.example/servicios-virtuales/tirantlatam.php");
                break;
            case "Alpha Cloud":
                DependencyService.Get<ILibraryPageInterface>().ExecuteCommand("https://app.university.example/servicios-virtuales/alphacloud.php");
                break;
            case "Mc Graw Hill":
                DependencyService.Get<ILibraryPageInterface>().ExecuteCommand("https://app.university.example/servicios-virtuales/ebooks7-24.php");
                break;
            case "Consulta biblioteca Zaldarex":
                DependencyService.Get<ILibraryPageInterface>().ExecuteCommand("http://library.university.example/catalog/");
                break;
            case "Consulta de tesis":
                // The push is awaited, so the selection is cleared only after the navigation call
                // completes.
                await Navigation.PushAsync(new TesisSearch());
                break;
            default:
                await DisplayAlert("Error", "Hubo un error favor consulte a soporte técnico.", "OK");
                break;
        }

        ((ListView)sender).SelectedItem = null;
    }

    private void LightModeOption()
    {
        // List order sets row order on screen.
        Items = new ObservableCollection<ListViewClass>
        {
            new ListViewClass { ImageName = "ebsco.png", RowText = "EBSCO" },
            new ListViewClass { ImageName = "elibro.png", RowText = "e-Libro" },
            new ListViewClass { ImageName = "masterlex.png", RowText = "Master Lex" },
            new ListViewClass { ImageName = "tirant.png", RowText = "Tirant" },
            new ListViewClass { ImageName = "alpha.png", RowText = "Alpha Cloud" },
            new ListViewClass { ImageName = "macgraw.png", RowText = "Mc Graw Hill" },
            new ListViewClass { ImageName = "consulta_biblioteca.png", RowText = "Consulta biblioteca Zaldarex" },
            new ListViewClass { ImageName = "consulta_tesis.png", RowText = "Consulta de tesis" }
        };

        MyListView.ItemsSource = Items;
    }
}
