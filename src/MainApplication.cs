/*
 * Android application entry point. The Android runtime builds it from a native handle. Its
 * constructor fixes the app to light mode and registers Android classes for shared interfaces with
 * MAUI's DependencyService. CreateMauiApp then builds the app through MauiProgram. The
 * registrations run in the constructor, so they exist before the MAUI app is built and before
 * pages look them up.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using MiroLia.Platforms.Android.CustomRenderers.CustomBackground;
using MiroLia.Interfaces;
using MiroLia.Platforms.Android.CustomRenderers.CustomLocalization;
using Microsoft.Identity.Client;
using Microsoft.Maui;
using MiroLia.Droid.CustomRenderers.CustomHttpClient;
using MiroLia.Droid.CustomRenderers.CustomBackground;

namespace MiroLia
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            // ModeNightNo keeps the light theme even when the device is set to dark mode.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

            // Each registration pairs a shared interface with its Android class, so that
            // DependencyService.Get of the interface returns that class.
            Microsoft.Maui.Controls.DependencyService.Register<ILibraryPageInterface, LibraryDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IAcademicMailPageInterface, AcademicMailDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<ITeacherEvaluationPageInterface, TeacherEvaluationDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<ITeamsPageInterface, TeamsDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IOneDrivePageInterface, OneDriveDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IEmploymentExchangePageInterface, EmploymentExchangeDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IVirtualCampusPageInterface, VirtualCampusDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IAcademicSystemPageInterface, AcademicSystemDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IPortalStudentInterface, PortalStudentDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<ILocalize, Localize>();
            Microsoft.Maui.Controls.DependencyService.Register<IHttpClientHandlerService, HttpClientHandlerService>();
            Microsoft.Maui.Controls.DependencyService.Register<IBackgroundDependency, BackgroundDependency_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IDeleteTokenTag, DeleteTokenTag_Android>();
            Microsoft.Maui.Controls.DependencyService.Register<IToolbarItemBadgeService, ToolbarItemBadgeService>();
            Microsoft.Maui.Controls.DependencyService.Register<IPublicClientApplication>();
        }
        /// <summary>
        /// MauiApplication calls this to get the app. Fonts, handlers and injected pages and view
        /// models are all set up in MauiProgram.CreateMauiApp.
        /// </summary>
        protected override MauiApp CreateMauiApp()
        {
            var app = MauiProgram.CreateMauiApp();

            return app;
        }
    }
}
