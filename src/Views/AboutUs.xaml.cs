using MiroLia.Resources.Strings;

namespace MiroLia.Views;

public partial class AboutUs : ContentPage
{
    public AboutUs()
    {
        // Must run first so the named labels exist.
        InitializeComponent();
        AboutUsTittleLbl.Text = AppResources.AboutUsTittleLbl;
        lblVersion.Text = $"{AppResources.AboutUsVersionLbl}{AppInfo.VersionString}";
        AboutUsCopyrightLbl.Text = AppResources.AboutUsCopyrightLbl;
    }
}
