/*
 * Builds a fixed, in-code list of 22 program entries for an appointment screen and exposes it
 * alongside a localized title. Each entry pairs a localized name from AppResources with an image
 * file name and a booking page link. The constructor fills both properties once, by calling
 * LightModeOption and reading AppResources, and nothing else in the class changes them. No file,
 * network or settings input is read, so adding, removing or reordering programs means editing the
 * list literal.
 */
using MiroLia.Appointment.Models;
using MiroLia.Resources.Strings;
using System.Collections.ObjectModel;

namespace MiroLia.Appointment.ViewModels;

/// <summary>
/// Each instance owns its own collection: every construction calls LightModeOption, which creates
/// new EAppointment objects, so two view models never share entries.
/// </summary>
public class AppointmentViewModels
{
    /// <summary>
    /// ObservableCollection reports items added, removed or moved to bound views. Assigning a
    /// different collection to this property raises no notification, because the class implements
    /// no property-change interface, so in-place edits are how a bound view sees later changes.
    /// </summary>
    public ObservableCollection<EAppointment> Appointments { get; set; }
    /// <summary>
    /// Set only in the constructor from AppResources, so it keeps the text returned at construction
    /// time and does not follow later changes to that resource value.
    /// </summary>
    public string Title { get; set; }
    public AppointmentViewModels()
    {
        // The list is built eagerly here, so every AppResources label it uses is read once, with
        // whatever values AppResources returns at that moment.
        Appointments = LightModeOption();
        Title = AppResources.AppointmentDirectionLbl;
    }

    /// <summary>
    /// Returns a new collection on every call, built from the same literal whatever the display
    /// mode. It is public, so callers can get a fresh copy without touching Appointments.
    /// </summary>
    public ObservableCollection<EAppointment> LightModeOption()
    {
        // Entry order here is the order the collection holds them in, and so the order a bound
        // list shows. Url is not unique: the ManagementLogisticsEngineeringLbl and
        // IndustrialEngineeringLbl entries share one link, as do the BusinessAdministrationLbl and
        // EconomyLbl entries, so a lookup by Url can match more than one entry.
        return new ObservableCollection<EAppointment>
        {
            new EAppointment()
            {
                // Career_Name takes the localized text when the list is built, while Image and Url
                // are literal strings that are the same in every language. Image is a file name,
                // not loaded image data.
                Career_Name = AppResources.ManagementLogisticsEngineeringLbl,
                Image = "suministros.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinIngenieraIndustrialCadenasdeSuministrosyLogstica@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.CivilEngineeringLbl,
                Image = "civil_engineering.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinIngenieraCivil@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name =  AppResources.TelecomunicationsEngineeringLbl,
                Image = "telecomunications_engineering.png",
                Url = "https://outlook.office365.com/owa/calendar/IngenieradeTelecomunicaciones@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.IndustrialEngineeringLbl,
                Image = "industrial.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinIngenieraIndustrialCadenasdeSuministrosyLogstica@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name =  AppResources.ElectricalEngineeringLbl,
                Image = "electrical_engineering.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinIngenieraElctrica@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.ElectromechanicalEngineeringLbl,
                Image = "electromechanical_engineering.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinIngenieraElectromecnica@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.MechatronicsEngineeringLbl,
                Image = "mechatronics_engineering.png",
                Url = "https://outlook.office365.com/owa/calendar/IngenieraMecatrnica@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.BusinessEngineeringLbl,
                Image = "business_engineer.png",
                Url =  "https://outlook.office365.com/owa/calendar/IngenieraEmpresarial@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.SoftwareDevelopmentEngineeringLbl,
                Image = "software_development_engineering.png",
                Url = "https://outlook.office365.com/owa/calendar/IngenieraenDesarrollodelSoftware@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.ComputerSecurityEngineeringLbl,
                Image = "computer_security_engineering.png",
                Url = "https://outlook.office365.com/owa/calendar/IngenieraenSeguridadInformtica@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.SystemsEngineeringLbl,
                Image = "sistemas.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinIngenieraenSistemasdeComputacin@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.BusinessAdministrationLbl,
                Image = "admin_negocios.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinAdministracindeNegociosEconoma@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.ArchitectureWithEmphasisOnSustainabilityLbl,
                Image = "architecture_with_emphasis_on_sustainability.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccindeArquitecturaconnfasisenSostenibilidad@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.BasicLbl,
                Image = "basic.png",
                Url =  "https://outlook.office365.com/owa/calendar/DireccinCienciasBsicas@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.AccountingLbl,
                Image = "accounting.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinContaduraPblica@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.LawLbl,
                Image = "law.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinDerecho@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.AdvertisingDesignLbl,
                Image = "advertising_design.png",
                Url =  "https://outlook.office365.com/owa/calendar/DireccinDiseoPublicitario@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.EconomyLbl,
                Image = "economia.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinAdministracindeNegociosEconoma@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.PreschoolAndPrimaryEducationLbl,
                Image = "preschool_and_primary_education.png",
                Url =  "https://outlook.office365.com/owa/calendar/DireccinEnseanzadelIngln@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.EnglishTeachingLbl,
                Image = "english_teaching.png",
                Url = "https://outlook.office365.com/owa/calendar/EnseanzadelIngls@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.AdvertisingLbl,
                Image = "advertising.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinPublicidad@university.example/bookings/"
            },
            new EAppointment()
            {
                Career_Name = AppResources.PhsycologyLbl,
                Image = "phsycology.png",
                Url = "https://outlook.office365.com/owa/calendar/DireccinPsicologa@university.example/bookings/"
            },
        };
    }
}
