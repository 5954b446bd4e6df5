/*
 * Sets the page's localized texts, then on each search click either shows an alert for a blank
 * term or builds a catalog query URL and passes it to the ILibraryPageInterface implementation
 * registered with DependencyService.
 */
using MiroLia.Interfaces;
using MiroLia.Resources.Strings;

namespace MiroLia.Views;

public partial class TesisSearch
{
    public TesisSearch()
    {
        InitializeComponent();

        ThesisLabel.Text = AppResources.ThesisSearch;

        buttonSearch.Text = AppResources.ThesisButtonSearch;

    }

    private async void buttonSearch_Clicked(object sender, EventArgs e)
    {
        // Whitespace-only input counts as blank, so no URL is built.
        if (string.IsNullOrWhiteSpace(termToSearch.Text))
        {
            await DisplayAlert(AppResources.ErrorAlert,
                AppResources.ThesisErrorMessage,
                AppResources.OkAlertMessage);
        }
        else
        {
            // Only Termino1 carries user text, escaped so spaces or ampersands can't split the
            // query; every other parameter is empty or fixed.
            string url = "http://library.example/catalog/home/BuscaEjemplaresListaBibliotecas" +
             "?Termino1=" + Uri.EscapeDataString(termToSearch.Text) +
             "&Campo1=0" +
             "&Operador1=1" +
             "&Termino2=" +
             "&Campo2=0" +
             "&Operador2=1" +
             "&Termino3=" +
             "&Campo3=0" +
             "&IdBiblioteca=-1" +
             "&IdMaterial=2" +
             "&SearchButton=Search";

            DependencyService.Get<ILibraryPageInterface>().ExecuteCommand(url);
        }
    }
}
