/*
 * Builds a fixed list of 22 study programmes. Each entry pairs a localized name with a PDF link
 * and an image file name. The list is stored on the model and is also returned, so callers can
 * either read MajorPlans or take the method's result. The constructor fills the list at once, so a
 * new instance never exposes a null MajorPlans. The entries are written inline with no loading or
 * filtering, so adding, removing or reordering a programme only means editing the initializer.
 */
namespace MiroLia.Models;

/// <summary>
/// The only state is the MajorPlans list. It is public and settable, so callers may replace it or
/// add to it after construction, and nothing in this class checks its entries.
/// </summary>
public class CurriculumModel
{
    /// <summary>
    /// Collection of majors available at the university
    /// </summary>
    public List<MajorPlan> MajorPlans { get; set; }

    /// <summary>
    /// Constructor of the class
    /// </summary>
    public CurriculumModel()
    {
        // LightModeOption already assigns MajorPlans and returns that same list, so this
        // assignment stores the same reference again. The constructor fills the list with no
        // network or file access, and its only lookups are the resource strings for the names.
        MajorPlans = LightModeOption();
    }

    /// <summary>
    /// Light option majors of the university
    /// </summary>
    /// <returns></returns>
    public List<MajorPlan> LightModeOption()
    {
        // Each call builds a new list and replaces the old one. Any items a caller added to or
        // removed from the previous list are lost, and a caller still holding the old reference
        // keeps the old contents. The names are read from AppResources when the list is built, so
        // they use the UI culture in effect at that moment. Calling this again after a culture
        // change rebuilds the names in the new language.
        MajorPlans = new List<MajorPlan>
        {
            new MajorPlan()
            {
                // Name takes the localized label, Url takes the programme's PDF address and Image
                // takes a bundled image file name. The preschool and primary education entries
                // share one image file, so one image name may map to several programmes.
                Name = Resources.Strings.AppResources.ManagementLogisticsEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/07111333/Flyer-Ing.-Cadena-de-Suministros-Junio-2023-Final.pdf",
                Image = "suministros.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.CivilEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/19141444/Plan-Estudios-Lic.-Ing.-Civil.pdf",
                Image = "civil_engineering.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.TelecomunicationsEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/20103559/Plan-de-Estudios-Grados-Ing.-Telecomunicaciones-PRESENCIAL.pdf",
                Image = "telecomunications_engineering.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.IndustrialEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/17112620/Plan-de-Estudios-Grados-Ing-Industrial-PRESENCIAL.pdf",
                Image = "industrial.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.ElectricalEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/20083344/Plan-de-Estudios-Grados-Ing-Electrica-PRESENCIAL.pdf",
                Image = "electrical_engineering.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.ElectromechanicalEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/20094657/Plan-de-Estudios-Ing.-Electromecanica-PRESENCIAL.pdf",
                Image = "electromechanical_engineering.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.MechatronicsEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/20095026/Plan-Estudios-Ing.-Mecatronica.pdf",
                Image = "mechatronics_engineering.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.BusinessEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/22163034/Plan-de-Estudios-Ingenieria-Empresarial-Virtual.pdf",
                Image = "business_engineer.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.SoftwareDevelopmentEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/03/13163457/Plan-de-Estudios_Bachillerato-y-Licenciatura-en-Ingenieria-en-Desarrollo-de-Software_compressed.pdf",
                Image = "software_development_engineering.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.ComputerSecurityEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/04/03124157/Plan-de-Estudios_Ingenieria-Informatica.pdf",
                Image = "computer_security_engineering.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.SystemsEngineeringLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2022/12/03161953/Flyer-Ing.-Sistemas_Presencial-y-Virtual_compressed-1.pdf",
                Image = "sistemas.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.BusinessAdministrationLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2022/12/26103858/Flyer-Grados-Admin.-Negocios-Presencial-y-Virtual_compressed-1.pdf",
                Image = "admin_negocios.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.ArchitectureWithEmphasisOnSustainabilityLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/17104257/Plan-de-Estudios-Arquitectura-Enfasis-en-Sostenibilidad-1.pdf",
                Image = "architecture_with_emphasis_on_sustainability.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.AccountingLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/17111354/Flyer-Grados-Contaduria-Publica-Presencial-y-Virtual.pdf",
                Image = "accounting.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.LawLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/20115921/Flyer-Grados-Derecho-Presencial.pdf",
                Image = "law.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.AdvertisingDesignLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/03120034/Plan-Estudios-Diseno-Publicitario-1.pdf",
                Image = "advertising_design.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.EconomyLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/20102854/8.5x11-Flyer-Grados-Economia-Mayo22.pdf",
                Image = "economia.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.PreschoolLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/23101503/Plan-Estudio-Educacion-Preescolar.pdf",
                Image = "preschool_and_primary_education.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.PrimaryEducationLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/08/07174754/Plan-Estudio-Educacion-Primaria.pdf",
                Image = "preschool_and_primary_education.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.EnglishTeachingLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/20115927/Plan-de-Estudios-Ensenanza-del-Ingles.pdf",
                Image = "english_teaching.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.AdvertisingLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/03145853/Plan-Estudios-Publicidad-1.pdf",
                Image = "advertising.png"
            },

            new MajorPlan()
            {
                Name = Resources.Strings.AppResources.PhsycologyLbl,
                Url = "https://cdn.university.example/wp-content/uploads/2023/02/17103601/Plan-de-Estudios-Grados-Psicologia-PRESENCIAL.pdf",
                Image = "phsycology.png"
            },
        };

        // The result is the same instance now held in MajorPlans, so changes made through either
        // reference show up in the other.
        return MajorPlans;
    }
}
