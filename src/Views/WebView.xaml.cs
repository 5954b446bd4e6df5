/*
 * Displays the given url in the page's webView control, which InitializeComponent creates before
 * it is assigned.
 */
namespace MiroLia.Views
{
    public partial class WebView : ContentPage
    {
        public WebView(string url)
        {
            InitializeComponent();
            this.webView.Source = url;
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {

        }
    }
}
