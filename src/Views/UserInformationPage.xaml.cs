/*
 * Shows a profile view. On construction it fills labels from localized resources, shows the name
 * and base64 photo saved in Preferences, and sets a title that depends on the platform. The tap
 * handlers show an indicator, wait one second, then push the course, financing, calendar or
 * options page, and each has its own alert if navigation throws. Sign-out asks for confirmation,
 * calls the app's SignOut and replaces the main page with a new navigation stack. Changing the
 * photo asks first, uploads the picked file through the Graph client, then reads the stored photo
 * back to display it, with IsBusy raised during the upload.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using MiroLia.Resources.Strings;
using Environment = System.Environment;
namespace MiroLia.Views
{
    public partial class UserInformationPage : ContentView
    {
        /// <summary>
        /// Backing field for IsBusy; set it through the property so bindings are notified.
        /// </summary>
        private bool _isBusy;
        public string titleName { get; set; }

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged; because the
        /// view is its own BindingContext, XAML bindings to IsBusy see each change.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public UserInformationPage()
        {
            InitializeComponent();
            // Makes this view its own binding source, so XAML bindings such as IsBusy and
            // titleName resolve against these properties.
            BindingContext = this;
            InitializeLabels();
            // On platforms other than Android and iOS, titleName stays null.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    titleName = "Student Portal";
                    break;
                case "iOS":
                    titleName = AppResources.UserInformationPageTittle;
                    break;
            }
        }

        private async void OnSignOut(object sender, EventArgs e)
        {
            var answer = await Application.Current.MainPage.DisplayAlert(AppResources.LogOutTittleLbl, AppResources.LogOutDetailLbl, AppResources.OkAlertMessage, AppResources.CancelAlertMessage);
            if (answer)
            {
                try
                {
                    // When the app reports no signed-in user, the error alert is shown instead of
                    // signing out.
                    if ((Application.Current as App)!.IsSignedIn)
                    {
                        await (Application.Current as App).SignOut();
                        // Discards the previous navigation stack by installing a new
                        // NavigationPage rooted at MainPage; the PopAsync after it is called on
                        // this view's Navigation.
                        Application.Current.MainPage = new NavigationPage(new MainPage());
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(
                            AppResources.ErrorAlert,
                            AppResources.ErrorMessageLogOut,
                            AppResources.OkAlertMessage);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from SignOut or navigation shows the same message as the
                    // not-signed-in case.
                    await Application.Current.MainPage.DisplayAlert(
                        AppResources.ErrorAlert,
                        AppResources.ErrorMessageLogOut,
                        AppResources.OkAlertMessage);
                }
            }
        }
        private void InitializeLabels()
        {
            LogOutBtn.Text = AppResources.LogOutBtn;
            lblCourse.Text = AppResources.MyCoursesLbl;
            lblFinancing.Text = AppResources.FinancingLbl;
            lblOptions.Text = AppResources.OptionPageTittle;
            IsBusy = false;
            // The empty-string default means nothing is stored; the label and image then keep
            // whatever the XAML gave them.
            var userName = Preferences.Get("UserName", string.Empty);
            if(!string.IsNullOrEmpty(userName))
            {
                this.lblUserName.Text = SetUserName(userName);
            }
            var photo = Preferences.Get("UserPhoto", string.Empty);
            if(!string.IsNullOrEmpty(photo))
            {
                // FromStream takes a factory, so every load of the image decodes a new
                // MemoryStream from the base64 string; Convert.FromBase64String throws
                // FormatException if the stored value is not valid base64.
                this.imgProfile.Source = ImageSource.FromStream(() =>
                {
                    return new MemoryStream(Convert.FromBase64String(photo));
                });
            }
        }
        /// <summary>
        /// Splits on spaces and drops empty entries, puts the first two words on one line and the
        /// rest on a second line. "Ana Maria Lopez Ruiz" becomes "Ana Maria", a newline, then
        /// "Lopez Ruiz". "Ana Maria" becomes "Ana Maria" followed by a newline and an empty second
        /// line. A single word is returned unchanged, with its original spacing.
        /// </summary>
        private string SetUserName(string userName)
        {
            var words = userName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (words.Length >= 2)
            {
                var firstPart = string.Join(" ", words.Take(2));
                var secondPart = string.Join(" ", words.Skip(2));
                return firstPart + Environment.NewLine + secondPart;
            }
            else
            {
                return userName;
            }
        }
        private async void CourseTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                indicator.IsRunning = true;
                // Keeps the indicator on screen for one second before navigating. It is cleared
                // after the push, or in the catch when the push fails.
                await Task.Delay(1000);
                await Navigation.PushAsync(new CourseStudentViewPage());
                indicator.IsRunning = false;
            }
            catch (Exception)
            {
                indicator.IsRunning = false;
                await Application.Current.MainPage.DisplayAlert(AppResources.MyCoursesLbl, AppResources.StudentCourseError, AppResources.OkAlertMessage);
            }
        }
        /// <summary>
        /// Same pattern as the course handler, with a financing-specific error alert.
        /// </summary>
        private async void FinancingTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                indicator.IsRunning = true;
                await Task.Delay(1000);
                await Navigation.PushAsync(new StudentFinancing());
                indicator.IsRunning= false;
            }
            catch (Exception)
            {
                indicator.IsRunning = false;
                await Application.Current.MainPage.DisplayAlert(AppResources.FinancingLbl, AppResources.FinancingError, AppResources.OkAlertMessage);
            }
        }

        /// <summary>
        /// Same pattern, opening the calendar page; failures show the generic open-page error under
        /// the calendar title.
        /// </summary>
        private async void CalendarTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                indicator.IsRunning = true;
                await Task.Delay(1000);
                await Navigation.PushAsync(new AssigmentCalendarPage());
                indicator.IsRunning = false;
            }
            catch (Exception)
            {
                indicator.IsRunning = false;
                await Application.Current.MainPage.DisplayAlert(AppResources.TabCalendar, AppResources.ErrorOpenPageDetail, AppResources.OkAlertMessage);
            }
        }
        /// <summary>
        /// Same pattern, opening the options page, with the generic open-page error.
        /// </summary>
        private async void OptionsTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                indicator.IsRunning = true;
                await Task.Delay(1000);
                await Navigation.PushAsync(new OptionViewPage());
                indicator.IsRunning = false;
            }
            catch (Exception)
            {
                indicator.IsRunning = false;
                await Application.Current.MainPage.DisplayAlert(AppResources.OptionPageTittle, AppResources.ErrorOpenPageDetail, AppResources.OkAlertMessage);
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // PickPhoto is async void and is not awaited, so this handler returns before picking
            // finishes; PickPhoto reports its own errors.
            if (await Application.Current.MainPage.DisplayAlert(AppResources.ChangePhotoTitle, AppResources.ChangePhoto, AppResources.DowloadAlertAccept, AppResources.DowloadAlertDecline))
            { 
                PickPhoto();
            }
        }

        /// <summary>
        /// Gets the signed-in user's photo from the Graph client; on any exception it returns the
        /// embedded no_profile.png resource stream.
        /// </summary>
        private async Task<Stream> GetUserPhoto()
        {
            try
            {
                return await App.GraphClient.Me.Photo.Content.Request().GetAsync();
            }
            catch (Exception)
            {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream("MiroLia.Resources.Images.no_profile.png");
            }
        }

        private async void PickPhoto()
        {
            try
            {
                var result = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = "Please pick a photo" });
                if (result != null)
                {
                    // IsBusy is raised only after a photo is chosen; the finally block still
                    // resets it on every path, including a cancelled pick.
                    IsBusy = true;
                    // Copies the file into a byte array, then wraps it in a new MemoryStream for
                    // the upload.
                    using var photoStream = File.OpenRead(result.FullPath);
                    using var mStream = new MemoryStream();
                    photoStream.CopyTo(mStream);
                    var byteArray = mStream.ToArray();
                    await App.GraphClient.Me.Photo.Content.Request().PutAsync(new MemoryStream(byteArray));
                    // Reads the photo back from the directory so the image shows what was actually
                    // stored, not the local file.
                    // Kept as base64 so each load of the image gets a fresh stream.
                    var photo = App.StreamToBase64(await GetUserPhoto());
                    this.imgProfile.Source = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(Convert.FromBase64String(photo));
                    });
                    // The success alert appears only after the upload and the read-back both
                    // succeed.
                    await Application.Current.MainPage.DisplayAlert(AppResources.ProfilePhoto, AppResources.ProfilePhotoOK, AppResources.OkAlertMessage);
                }
            }
            catch (Exception)
            {
                // Picker, file, upload and conversion failures all end here with one generic
                // profile-photo error.
                await Application.Current.MainPage.DisplayAlert(AppResources.ErrorAlert, AppResources.ErrorMessageProfilePhoto, AppResources.OkAlertMessage);
            }finally {
                IsBusy = false; 
            }
        }
    }
}
