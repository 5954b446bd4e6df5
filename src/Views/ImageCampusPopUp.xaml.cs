/*
 * Shows one image, given as a source string, inside a popup.
 */
using CommunityToolkit.Maui.Views;
using MiroLia.Droid;

namespace MiroLia.Views;

public partial class ImageCampusPopUp : Popup
{
    public ImageCampusPopUp(string image)
    {
        InitializeComponent();
        // Runs after InitializeComponent, which creates imgPopUp; the string converts implicitly
        // to ImageSource.
        imgPopUp.Source = image;
    }
}
