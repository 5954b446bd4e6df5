/*
 * Shows a list of major plans and, when a plan with a valid absolute URL is picked, swaps the list
 * for a web view that loads the document through an external viewer page. Selection first blanks
 * the web view and awaits that navigation, then sets the new source and attaches a one-shot
 * handler that reloads while the page stays blank. The back button reverses the swap, with
 * isPdfVisible as the shared state.
 */
using MiroLia.Models;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;
using MiroLia.Resources.Strings;

namespace MiroLia.Views
{
    public partial class CurriculumPage : ContentPage
    {
        /// <summary>
        /// Set while a document is shown, so the back button decides between returning to the list
        /// and leaving the page.
        /// </summary>
        private bool isPdfVisible = false;
        private bool isNavigating = false;
        /// <summary>
        /// Receives the parsed plan URL from TryCreate in the selection handler.
        /// </summary>
        private Uri validatedUri;

        public CurriculumPage()
        {
            InitializeComponent();

            CurriculumTitleLbl.Text = AppResources.CurriculumTitleLbl;

            var curriculumModel = new CurriculumModel();

            var majorPlanList = curriculumModel.MajorPlans;

            ListViewMajorPlan.ItemsSource = majorPlanList;

        }

        private async void ListViewMajorPlan_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedItem = e.SelectedItem as MajorPlan;

            if (selectedItem != null)
            {
                // Clearing the selection lets the same plan be picked again; this raises the
                // handler once more with a null item, which the check above ignores.
                ListViewMajorPlan.SelectedItem = null;

                if (Uri.TryCreate(selectedItem.Url, UriKind.Absolute, out validatedUri))
                {
                    // Awaiting the blank navigation first means the Navigated handler attached
                    // below cannot fire for the blank page.
                    await ClearPdfWebViewAsync();
                    ListViewMajorPlan.IsVisible = false;

                    // Mostrar PdfWebView
                    PdfWebView.IsVisible = true;
                    LoadingIndicator.IsVisible = true;

                    Console.WriteLine("Abrir pdf");

                    var source = $"https://docs.google.com/gview?url={validatedUri.AbsoluteUri}&embedded=true";
                    PdfWebView.Source = source;

                    PdfWebView.Navigated += PdfWebView_Navigated;

                    isPdfVisible = true;

                }
                else
                {
                    await DisplayAlert("Error", "URL OFF", "OK");
                }
            }
        }

        private async void PdfWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            var retryCount = 0;

            // Removing the handler first keeps the reloads below from re-entering it.
            PdfWebView.Navigated -= PdfWebView_Navigated;

            // A page that stays blank is reloaded at most 10 times, one second apart, before the
            // loop gives up.
            while (retryCount < 10)
            {

                // Verificar si el PDF se ha cargado correctamente
                var currentUrl = await PdfWebView.EvaluateJavaScriptAsync("window.location.href");

                Console.WriteLine($"URL: {currentUrl}");

                // Any location other than the blank page counts as loaded.
                if (currentUrl != "about:blank")
                {
                    break;
                }
                // Si el PDF no se ha cargado correctamente, reintentar la navegación
                retryCount++;
                Console.WriteLine("INTENTANDO DE NUEVO : " + retryCount);
                PdfWebView.Source = e.Url;

                await Task.Delay(1000); // Esperar un segundo antes de reintentar
            }
        }

        private async Task ClearPdfWebViewAsync()
        {
            // Completed by a one-shot Navigated handler so the caller can await the blank
            // navigation.
            var tcs = new TaskCompletionSource<bool>();

            EventHandler<WebNavigatedEventArgs> handler = null;
            handler = (navSender, navArgs) =>
            {
                // Unsubscribing before SetResult matters, because a second Navigated call would
                // try to complete the task again, and that throws.
                PdfWebView.Navigated -= handler;
                tcs.SetResult(true);
            };
            PdfWebView.Navigated += handler;

            PdfWebView.Source = "about:blank"; // Navegar a una página en blanco para vaciar el WebView

            await tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            if (isPdfVisible)
            {
                // A document left before it loaded must not have its handler fire on the next plan's
                // blank page.
                PdfWebView.Navigated -= PdfWebView_Navigated;
                ListViewMajorPlan.IsVisible = true;
                PdfWebView.IsVisible = false;
                isPdfVisible = false;
                ListViewMajorPlan.SelectedItem = null;
                // Returning true consumes the back press, so the user stays on this page and sees
                // the list again.
                return true;
            }
            else
                return base.OnBackButtonPressed();
        }
    }
}
