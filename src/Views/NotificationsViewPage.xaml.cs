/*
 * Shows the signed-in user's notifications fetched from the API and lets the user open one or mark
 * them all as read. Each time the page appears, getNotifications rebuilds Items and binds it to
 * the list view. Tapping an item posts a read flag for its campaign and opens a content page for
 * it. The mark-all button posts to the API and then reloads the list. Every call builds a new
 * client from the email held by App and stores it in the shared field.
 */
using ApiAccess;
using MiroLia.Controls;
using MiroLia.Models;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;

namespace MiroLia.Views
{

    public partial class NotificationsViewPage : ContentPage
    {
        /// <summary>
        /// Replaced by a new instance before each API call, so no call depends on an earlier one.
        /// </summary>
        UserEmailModelsClient userEmailModelsClient;
        public ObservableCollection<NotificationsClass> Items { get; set; }

        public NotificationsViewPage()
        {
            InitializeComponent();
            // Starts empty so Items is not null before the first load finishes.
            Items = new ObservableCollection<NotificationsClass>();

            MarkAllRead.Text = MiroLia.Resources.Strings.AppResources.MarkAllReadLbl;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning from a notification page reloads the list and
            // its read states.
            getNotifications();
        }

        private async void getNotifications()
        {
            indicator.IsRunning = true;
            // A fresh collection rather than a cleared one, so the view shows it only once
            // ItemsSource is reassigned below.
            Items = new ObservableCollection<NotificationsClass>();
            try
            {
                using HttpClient httpClient = new HttpClient();
                userEmailModelsClient = new ApiAccess.UserEmailModelsClient(httpClient);
                var response = await userEmailModelsClient.GetUserNotificationsAsync((App.Current as App).UserEmail);


                foreach (var item in response)
                {
                    NotificationsClass notification = new NotificationsClass
                    {
                        Viewed = item.Viewed,
                        Message = item.Message,
                        CampaignId = item.CampaignId,
                        Date = item.NotificationDate.ToString("dd/M/yyyy"),
                        title = item.Title,
                    };
                    // Unread items get the red marker image, and read items get an empty image
                    // name.
                    if (item.Viewed)
                        notification.image = "";
                    else
                        notification.image = "red.png";

                    Items.Add(notification);
                }
                MyListView.ItemsSource = Items;
            }
            catch (Exception)
            {
                // ItemsSource is left as it was, so any previously shown list stays on screen.
                DisplayAlert("Error", "No se han podido obtener las últimas notificaciones, sin embargo usted puede seguir usando la aplicación", "OK");
            }
            // Reached after both success and failure, so the spinner always stops.
            indicator.IsRunning = false;
        }

        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            try
            {
                NotificationsClass notification = (NotificationsClass)e.Item;
                HttpClient httpClient = new HttpClient();
                userEmailModelsClient = new ApiAccess.UserEmailModelsClient(httpClient);
                // Not awaited, so navigation goes ahead without waiting for this post to finish.
                userEmailModelsClient.PostNotificationManagmentAsync((App.Current as App).UserEmail, notification.CampaignId, true);
                await Navigation.PushAsync(new NotificationContentPage(notification.title, notification.Message, false));
            }
            catch(Exception x)
            {
            }
            ((ListView)sender).SelectedItem = null;
        }

        private async void MarkAllRead_Clicked(object sender, EventArgs e)
        {
            try
            {
                indicator.IsVisible = true;
                indicator.IsRunning = true;
                using HttpClient httpClient = new HttpClient();
                userEmailModelsClient = new ApiAccess.UserEmailModelsClient(httpClient);
                string userEmail = (App.Current as App).UserEmail;
                await userEmailModelsClient.PostMarkAllReadAsync(userEmail);
                // Not awaited, because getNotifications returns void, so the two-second delay is
                // what keeps the indicator showing while the reload runs.
                getNotifications();
                await Task.Delay(2000);
                indicator.IsVisible = false;
                indicator.IsRunning = false;
            }
            catch(Exception x)
            {
                // The indicator is hidden before the alert is shown, so it does not stay visible
                // behind it.
                indicator.IsVisible = false;
                indicator.IsRunning = false;
                await DisplayAlert(MiroLia.Resources.Strings.AppResources.ErrorAlert, MiroLia.Resources.Strings.AppResources.ErrorHandlingUserAction, MiroLia.Resources.Strings.AppResources.OkAlertMessage);
            }
        }
    }
}
