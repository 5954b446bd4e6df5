/*
 * Shows one news slide in a popup. The constructor hides or shows its parts based on the slide,
 * fills in the labels, image and button texts, then records that the current user viewed this news
 * through the API client. The link button opens the slide's address in the system browser, and a
 * tap on the popup closes it.
 */
using ApiAccess;
using CommunityToolkit.Maui.Views;
using MiroLia.Models;
using Font = Microsoft.Maui.Font;

namespace MiroLia.Views;
public partial class NewsPopUp : Popup
{
    /// <summary>
    /// _link and _newsId are copied from the slide in setVariables and read later by the link
    /// handler and InsertNewsView.
    /// </summary>
    string _link = "";
    private NewModelsClient _newModelsClient;
    private int _newsId;

    public NewsPopUp(Slide slide)
    {
        InitializeComponent();
        _newModelsClient = new NewModelsClient(new HttpClient());
        validateVariables(slide);
        setVariables(slide);
        // Runs after setVariables so that _newsId holds the slide's id. It is not awaited, so the
        // popup shows while the request is still pending.
        InsertNewsView();
    }
    private void setVariables(Slide slide)
    {
        lblNewName.Text = slide.NewName;
        imgNew.Source = slide.NewImage;
        lblMessage.Text = slide.Message;
        _link = slide.Url;
        _newsId = slide.NewId;
        btnClose.Text = MiroLia.Resources.Strings.AppResources.ClosePopUp;
        btnLink.Text = MiroLia.Resources.Strings.AppResources.NewLink;
        btnread.Text = MiroLia.Resources.Strings.AppResources.DontShowAgain;
    }
    private void validateVariables(Slide slide)
    {
        // A link that is empty, null or not an absolute address hides the link button.
        if (!Uri.TryCreate(slide.Url, UriKind.Absolute, out _))
        {
            btnLink.IsVisible = false;
        }
        if (slide.Show == false)
        {
            stkNoShowMore.IsVisible = false;
        }
        // Any message other than the empty string, including null, shows the text panel and hides
        // the image panel; an empty message shows only the image.
        if (slide.Message != "")
        {
            stkNew.IsVisible = true;
            stkNewImage.IsVisible = false;
        }
        else
        {
            stkNew.IsVisible = false;
            stkNewImage.IsVisible = true;
        }
    }

    private void btnLink_Clicked(object sender, EventArgs e)
    {
        // The button is shown only for an absolute link, so new Uri does not throw here.
        Browser.OpenAsync(new Uri(_link), new BrowserLaunchOptions
        {
            LaunchMode = BrowserLaunchMode.SystemPreferred,
            TitleMode = BrowserTitleMode.Hide,
            PreferredToolbarColor = Colors.DarkBlue,
            PreferredControlColor = Colors.WhiteSmoke
        });
    }

    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        Close();
    }

    private async void InsertNewsView()
    {
        try
        {
            // If Application.Current is not an App, the cast gives null and the exception lands in
            // the catch below.
            var email = (Application.Current as App).UserEmail;
            NewsViewUsers news = new NewsViewUsers()
            {
                NewsId = _newsId,
                UserEmailId = email,
                Status = true
            };
            await _newModelsClient.InsertNewsViewAsync(news);
        }
        catch (Exception ex)
        {
            // A failed request is only written to the console; the popup stays open and nothing is
            // retried.
            System.Console.WriteLine(ex.Message);
        }
    }

    private void btnread_Clicked(object sender, EventArgs e)
    {
        try
        {
            var email = (Application.Current as App).UserEmail;
            NewsViewUsers news = new NewsViewUsers();
            news.NewsId = _newsId;
            news.UserEmailId = email;
            news.Status = true;
            Close();
        }
        catch (Exception)
        {
        }

    }
}
