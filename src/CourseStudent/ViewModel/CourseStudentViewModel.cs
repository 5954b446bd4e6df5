/*
 * Builds a student's course list for display. On construction it reads the signed-in user's email
 * and fetches schedules from two API base URLs. For each course it looks up an online meeting URL
 * through the Graph client and wraps the course, with localized labels, in an ECursoXEstudiante.
 * SetInfoCollectionView then groups that list by each course's period-and-year title. The page
 * texts are set only after every fetch and lookup has finished. Fetch failures are logged to the
 * console, so a failing source gives fewer courses instead of an exception.
 */
namespace MiroLia.CourseStudent.ViewModel;

using MiroLia.CourseStudent.Models;
using MiroLia.Services;
using MiroLia.Models;
using System.Collections.Generic;
using ApiAccess;
using System.Net.Http;
using System;
using Newtonsoft.Json;

internal class CourseStudentViewModel {
    private readonly APIService _aPIService;
    /// <summary>
    /// Filled once in the constructor; SetInfoCollectionView reads it, so replacing it changes the
    /// groups built afterwards.
    /// </summary>
    public List<ECursoXEstudiante> informacionCursoXEstudiantes { get; set; }
    public String Message { get; private set; } = string.Empty;
    private readonly MicrosoftGraphClient _microsoftGraphClient;
    public string Title { get; set; } = string.Empty;
    public string Subtitle { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string WithoutCourses { get; set; } = string.Empty;
    public string AssigmentsLbl { get; set; } = string.Empty;

    public CourseStudentViewModel() {
        _microsoftGraphClient = new MicrosoftGraphClient(new HttpClient());
        _aPIService = new APIService();
        informacionCursoXEstudiantes = SetInformacionCursoXEstudiante();

        // Texts
        Title = Resources.Strings.AppResources.CoursesTitleLbl;
        Subtitle = Resources.Strings.AppResources.CoursesSubtitleLbl;
        Description = Resources.Strings.AppResources.CoursesDescriptionLbl;
        WithoutCourses = Resources.Strings.AppResources.WithoutCourses;
        AssigmentsLbl = Resources.Strings.AppResources.AssigmentsLbl;
    }


    /// <summary>
    /// The URL is the first base URL, then "Schedules/", then the email appended as is; the result
    /// is whatever ListGet returns for it.
    /// </summary>
    public List<EInformacionCursoXEstudiante> GetInformacionCursoXEstudiante(string email) {

        var url = $"{APIUrl.urlAPIStudent }Schedules/" + email;
        var informacionAlumnoCurso = _aPIService.ListGet<EInformacionCursoXEstudiante>(url);

        return informacionAlumnoCurso;
    }

    /// <summary>
    /// Same as GetInformacionCursoXEstudiante except for the base URL, so both sources must return
    /// rows of the same shape.
    /// </summary>
    public List<EInformacionCursoXEstudiante> GetInformacionCursoXEstudianteTec(string email) {

        var url = $"{APIUrl.urlAPIStudentTec }Schedules/" + email;
        var informacionAlumnoCurso = _aPIService.ListGet<EInformacionCursoXEstudiante>(url);

        return informacionAlumnoCurso;
    }

    /// <summary>
    /// Courses from the first system come first, then those from the second, both looked up by the
    /// signed-in user's email. Each system has its own try: a failure is written to the console and
    /// leaves out that system's courses, not the other's.
    /// </summary>
    public List<ECursoXEstudiante> SetInformacionCursoXEstudiante() {
        // This line runs outside both try blocks, so an exception here propagates out of the
        // constructor.
        string email = (Microsoft.Maui.Controls.Application.Current as App).UserEmail;
        List<ECursoXEstudiante> list = new List<ECursoXEstudiante>();
        // If this source throws partway through the loop, courses already added stay in the list
        // and the second source is still fetched.
        try {

            var listCursoXEstudiane = GetInformacionCursoXEstudiante(email);
            foreach (EInformacionCursoXEstudiante item in listCursoXEstudiane)
            {
                int year = item.year;
                string period = item.period;
                string courseID = item.course_ID;
                string courseName = item.course_Name;
                string schedule_Desc = item.schedule_Desc;
                string professor_Name = item.professor_Name;
                string grade = item.grade;
                // Labels are read from the resources for each item, so every course carries its
                // own copy of the label texts.
                string codeLbl = Resources.Strings.AppResources.CodeLbl;
                string periodLbl = Resources.Strings.AppResources.PeriodLbl;
                string scheduleLbl = Resources.Strings.AppResources.ScheduleLbl;
                string professorLbl = Resources.Strings.AppResources.ProfessorLbl;
                string gradeLbl = Resources.Strings.AppResources.GradeLbl;
                // For example, period "A" and year 1 give the title "A - 1", which later serves as
                // the grouping key.
                string title = period + " - " + year.ToString();
                string courseLbl = Resources.Strings.AppResources.CourseLbl;

                string teamsUrlLbl = Resources.Strings.AppResources.TeamsUrlLbl;
                string teamsUrl = string.Empty;
                string descriptionTeamsUrl = string.Empty;

                // This inner try keeps a failed meeting lookup from dropping the course; the
                // course is still added, just without a link.
                try
                {
                    // .Result waits for the lookup to finish; a failure surfaces as an
                    // AggregateException, and its message is what gets logged.
                    string onlineMeetingUrl = _microsoftGraphClient.GetUrlTeamsAsync(item.moodle_Course_Name).Result;
                    // A null or empty URL leaves both the link and its description empty, so a
                    // description only appears alongside a link.
                    if (!string.IsNullOrEmpty(onlineMeetingUrl))
                    {
                        teamsUrl = onlineMeetingUrl;
                        descriptionTeamsUrl = Resources.Strings.AppResources.TeamsUrlDescriptionLbl;
                    }
                }catch(Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                // Most parameters are strings, so a swapped argument still compiles; the order
                // must match the ECursoXEstudiante constructor.
                ECursoXEstudiante curso = new ECursoXEstudiante(courseID, year, period, courseName, schedule_Desc, professor_Name, grade, codeLbl, periodLbl, scheduleLbl, professorLbl, gradeLbl, title, courseLbl, teamsUrlLbl, teamsUrl, descriptionTeamsUrl);

                list.Add(curso);
            }
        }
        catch (Exception e) { Console.WriteLine(e.Message); }
        try {
            // The second source gets the same mapping, and its courses follow the first source's
            // in the list.
            var listCursoXEstudianeTec = GetInformacionCursoXEstudianteTec(email);
            foreach (EInformacionCursoXEstudiante item in listCursoXEstudianeTec)
            {
                int year = item.year;
                string period = item.period;
                string courseID = item.course_ID;
                string courseName = item.course_Name;
                string schedule_Desc = item.schedule_Desc;
                string professor_Name = item.professor_Name;
                string grade = item.grade;
                string codeLbl = Resources.Strings.AppResources.CodeLbl;
                string periodLbl = Resources.Strings.AppResources.PeriodLbl;
                string scheduleLbl = Resources.Strings.AppResources.ScheduleLbl;
                string professorLbl = Resources.Strings.AppResources.ProfessorLbl;
                string gradeLbl = Resources.Strings.AppResources.GradeLbl;
                string title = period + " - " + year.ToString();
                string courseLbl = Resources.Strings.AppResources.CourseLbl;
                string teamsUrlLbl = Resources.Strings.AppResources.TeamsUrlLbl;
                string teamsUrl = string.Empty;
                string descriptionTeamsUrl = string.Empty;

                try
                {
                    string onlineMeetingUrl = _microsoftGraphClient.GetUrlTeamsAsync(item.moodle_Course_Name).Result;
                    if (!string.IsNullOrEmpty(onlineMeetingUrl))
                    {
                        teamsUrl = onlineMeetingUrl;
                        descriptionTeamsUrl = Resources.Strings.AppResources.TeamsUrlDescriptionLbl;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                ECursoXEstudiante curso = new ECursoXEstudiante(courseID, year, period, courseName, schedule_Desc, professor_Name, grade, codeLbl, periodLbl, scheduleLbl, professorLbl, gradeLbl, title, courseLbl, teamsUrlLbl, teamsUrl, descriptionTeamsUrl);

                list.Add(curso);
            }

        }
        catch (Exception e) { Console.WriteLine(e.Message); }

        // Never null: the list is empty when both sources fail or return nothing.
        return list;
    }

    /// <summary>
    /// A group is opened the first time an item's title appears, and each group takes every course
    /// with that title from the whole list, in list order.
    /// </summary>
    public List<EListCursoPorPeriodo> SetInfoCollectionView() {
        List<EListCursoPorPeriodo> listaFinal = new List<EListCursoPorPeriodo>();
        // An empty course list gives no groups.
        string title = "";
        foreach (ECursoXEstudiante item in informacionCursoXEstudiantes) {
            // There is one group per title only if PeriodTitle equals the title passed to the
            // constructor; later items with a seen title are skipped.
            if (!listaFinal.Exists(data => data.PeriodTitle == item.title))
            {
                title = item.title;
                // FindAll scans the whole list, so courses with the same title join one group even
                // when they are not adjacent. For example, titles A, B, A give group A with two
                // courses and group B with one.
                EListCursoPorPeriodo listCursoPeriodo = new EListCursoPorPeriodo(title, informacionCursoXEstudiantes.FindAll(data => data.title == title));
                listaFinal.Add(listCursoPeriodo);
            }
        }
        // A new list is built on each call and is not stored in the view model.
        return listaFinal;
    }

}
