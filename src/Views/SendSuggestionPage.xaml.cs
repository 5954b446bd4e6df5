/*
 * Lets the user type a suggestion and emails it through Microsoft Graph to an address read from an
 * embedded JSON settings resource. The constructor loads those settings and then fills the labels,
 * button and placeholder from localized resources. When the user taps send, the handler checks the
 * text, builds a plain-text message with CreateMessage, hands it to SendMessage, shows an alert
 * and pops the page.
 */
using MiroLia.Models;
using Microsoft.Graph;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Reflection;

namespace MiroLia.Views;

public partial class SendSuggestionPage : ContentPage
{
    /// <summary>
    /// Loaded once in the constructor; CreateMessage reads ApplicationEmail from it as the only
    /// recipient.
    /// </summary>
    OAuthSettings gOAuthSettings;
    public SendSuggestionPage()
	{
		InitializeComponent();
        // GetAplicationSettings rethrows any error, so a missing or malformed resource makes the
        // page constructor throw.
        gOAuthSettings = GetAplicationSettings();

        //Mapeando los controles
        this.SuggestionTittleLbl.Text = MiroLia.Resources.Strings.AppResources.SuggestionTittleLbl;
        this.SuggestionDetailLbl.Text = MiroLia.Resources.Strings.AppResources.SuggestionDetailLbl;
        this.SendSuggestionBtn.Text = MiroLia.Resources.Strings.AppResources.SendSuggestionBtn;
        this.edtMessageText.Placeholder = MiroLia.Resources.Strings.AppResources.PlaceHoldelSuggestion;
    }

    private async void btnSendMail_Clicked(object sender, EventArgs e)
    {
        try
        {

            // Null text, empty text and whitespace-only text such as "   " all take the else
            // branch, and the page stays open.
            if (this.edtMessageText.Text != null && this.edtMessageText.Text.Trim() != "")
            {
                var message = CreateMessage(this.edtMessageText.Text);
                SendMessage(message);

                await DisplayAlert(MiroLia.Resources.Strings.AppResources.SuccessAlertMessage, MiroLia.Resources.Strings.AppResources.SuccessValidationSuggestionLbl, MiroLia.Resources.Strings.AppResources.OkAlertMessage);
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(MiroLia.Resources.Strings.AppResources.ErrorAlert, MiroLia.Resources.Strings.AppResources.ErrorEmptySuggestionLbl, MiroLia.Resources.Strings.AppResources.OkAlertMessage);
            }
        }
        catch (Exception)
        {
            // Any exception raised inside the try shows an error alert and still closes the page.
            await DisplayAlert(MiroLia.Resources.Strings.AppResources.ErrorAlert, MiroLia.Resources.Strings.AppResources.ErrorValidationSuggestionLbl, MiroLia.Resources.Strings.AppResources.OkAlertMessage);
            await Navigation.PopAsync();
        }
    }

    private async void btnClose_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
        return;
    }

    /// <summary>
    /// Builds a message with a fixed subject, the user's text as a plain-text body and a single
    /// recipient.
    /// </summary>
    private Message CreateMessage(string pMessageText)
    {
        //create an email message
        Message email = new Message
        {
            Subject = "Comentario realizado en la aplicación",
            Body = new ItemBody
            {
                ContentType = BodyType.Text,
                Content = pMessageText
            },
            ToRecipients = new List<Recipient>()
            {
                new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = gOAuthSettings.ApplicationEmail
                    }
                }
            },
        };

        return email;
    }

    private async void SendMessage(Message pMessage)
    {
        // Calls Graph sendMail for the signed-in user; the true argument is saveToSentItems, so a
        // copy is kept in Sent Items.
        await App.GraphClient.Me.SendMail(pMessage, true).Request().PostAsync();
    }

    private OAuthSettings GetAplicationSettings()
    {
        try
        {
            //Creando la instancia para obtener los campos del archivo json
            OAuthSettings oAuthSettings = new();
            string settingsResource = "appSettings.json";
            // The resource name joins the assembly name and
            // "Resources.JsonFiles.appSettings.json", so the file must be embedded under that path
            // in the assembly that holds MainPage.
            var assembly = IntrospectionExtensions.GetTypeInfo(typeof(MainPage)).Assembly;

            using (var stream = new System.IO.StreamReader(assembly.GetManifestResourceStream($"{assembly.GetName().Name}.Resources.JsonFiles.{settingsResource}")))
            {
                var json = stream.ReadToEnd();
                oAuthSettings = JsonConvert.DeserializeObject<OAuthSettings>(json);
            }

            return oAuthSettings;
        }
        catch (Exception)
        {
            throw;
        }
    }
}
