using Camera.MAUI;
using CommunityToolkit.Maui;
using MiroLia.Appointment.ViewModels;
using MiroLia.CourseAssignment.ViewModel;
using MiroLia.CourseStudent.ViewModel;
using MiroLia.CustomControllers.CustomButton;
using MiroLia.Helpers;
using MiroLia.InstitutionalCalendar.ViewModel;
using MiroLia.Onboarding.ViewModel;
using MiroLia.StudentFinancing.ViewModel;
using MiroLia.UniversityMap.ViewModel;
using MiroLia.AssigmentCalendar.NewModel;
using MiroLia.VirtualCard.ViewModels;
using MiroLia.Views;
using Maui.PDFView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Syncfusion.Maui.Core.Hosting;

#if ANDROID
using AndroidX.ViewPager2.Widget;
using Microsoft.Maui.Handlers;
using View = Android.Views.View;
#endif

namespace MiroLia;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();

        builder
            .UseMauiApp<App>()
            .UseMauiPdfView()
            .UseMauiCameraView()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                fonts.AddFont("CooperHewitt-Bold.ttf", "CooperHewittBold");
                fonts.AddFont("CooperHewitt-Medium.ttf", "CooperHewittMedium");

            }).UseMauiCommunityToolkit()
            .UseMauiCompatibility();

#if ANDROID
        TabbedViewHandler.Mapper.AppendToMapping("FixMultiTab", (handler, view) => {
            (handler.PlatformView as ViewPager2).OffscreenPageLimit = 4;
        });

#endif

        //*************************************
        //Inject App && Api Services && ViewModel
        //*************************************
        builder.Services.AddTransient<App>();
        builder.Services.AddTransient<AppointmentViewModels>();
        builder.Services.AddTransient<CourseAssignmentViewModel>();
        builder.Services.AddTransient<CourseStudentViewModel>();
        builder.Services.AddTransient<InstitutionalCalendarViewModel>();
        builder.Services.AddTransient<OnboardingViewModel>();
        builder.Services.AddTransient<StudentFinancingViewModels>();
        builder.Services.AddTransient<UniversityMapViewModel>();
        builder.Services.AddTransient<AssigmentCalendarViewModel>();
        builder.Services.AddTransient<VirtualCardViewModels>();
        
        //*************************************
        //Inject ModalsPage
        //*************************************
        builder.Services.AddTransient<AboutUs>();
        builder.Services.AddTransient<AcademicSystemPopUp>();
        builder.Services.AddTransient<AppointmentPage>();
        builder.Services.AddTransient<ContactUsListViewPage>();
        builder.Services.AddTransient<CourseAssignmentPage>();
        builder.Services.AddTransient<CourseStudentViewPage>();
        builder.Services.AddTransient<ImageCampusPopUp>();
        builder.Services.AddTransient<InformationEventPage>();
        builder.Services.AddTransient<LibrariesListViewPage>();
        builder.Services.AddTransient<LocateUsListViewPage>();
        builder.Services.AddTransient<AssigmentCalendarPage>();
        builder.Services.AddTransient<VirtualCardPage>();
        builder.Services.AddTransient<MainPage>();
        builder.Services.AddTransient<NewsPopUp>();
        builder.Services.AddTransient<NotificationContentPage>();
        builder.Services.AddTransient<NotificationsViewPage>();
        builder.Services.AddTransient<OnboardingPage>();
        builder.Services.AddTransient<OptionViewPage>();
        builder.Services.AddTransient<PortalPage>();
        builder.Services.AddTransient<SendSuggestionPage>();
        builder.Services.AddTransient<BotMakerPage>();
        builder.Services.AddTransient<HomePage>();
        builder.Services.AddTransient<TesisSearch>();
        builder.Services.AddTransient<UniversityMapListViewPage>();
        builder.Services.AddTransient<UniversityMapViewPage>();
        builder.Services.AddTransient<UniversityMapViewPageiOS>();
        builder.Services.AddTransient<UserInformationPage>();
        
        //*************************************
        //Inject Templates
        //*************************************
        builder.Services.AddTransient<CustomButtonEmail>();

        builder.Services.AddTransient<HttpClientHttpProvider>();
        builder.ConfigureSyncfusionCore();
        return builder.Build();
    }
}
