/*
 * Reads assignments from a JSON resource embedded in the assembly, keeps those whose modulename is
 * exactly "assign", and groups them by startdate into the calendar's EventCollection, which is
 * built once in the constructor. Any exception while loading or grouping is caught and printed,
 * leaving whatever entries were added so far.
 */
using MiroLia.AssigmentCalendar.Models;
using MvvmHelpers;
using Newtonsoft.Json;
using Plugin.Maui.Calendar.Models;
using System.Globalization;
using System.Reflection;

namespace MiroLia.AssigmentCalendar.NewModel;

public class AssigmentCalendarViewModel : BaseViewModel
{
    public EventCollection Assigments { get; set; }

    public CultureInfo Culture
    {
        get => _culture;
        set => SetProperty(ref _culture, value);
    }
    private CultureInfo _culture = CultureInfo.InvariantCulture;

    public AssigmentCalendarViewModel()
    {
        var currentCulture = CultureInfo.CurrentCulture.ToString();
        // A neutral current culture such as "en" becomes a specific one such as "en-US".
        Culture = CultureInfo.CreateSpecificCulture(currentCulture);
        Assigments = GetAssigmentsByStudent();
    }

    public EventCollection GetAssigmentsByStudent()
    {
        EventCollection assigments = new EventCollection();
        try
        {
            var assigmentsJson = GetAssigmentsJson().assigments?.Where(data => data.modulename == "assign").ToList();
            var listAssigments = assigmentsJson?.ToList();

            // Iterates a copy because RemoveAll shrinks the list. With A and B starting at one
            // time and C at another, A's pass adds [A, B] and removes both, B's pass finds none
            // and skips, and C's pass adds [C]. Matching uses exact DateTime equality, so each
            // distinct start time becomes one key.
            foreach (var assigment in listAssigments.ToList())
            {
                var dateAssigment = assigment.startdate;
                var assigmentList = listAssigments.Where(data => data.startdate == dateAssigment).ToList();

                if (assigmentList.Count > 0)
                {
                    assigments.Add(dateAssigment, assigmentList);
                }
                listAssigments.RemoveAll(data => data.startdate == dateAssigment);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        return assigments;
    }

    private EListCourseAssignment GetAssigmentsJson()
    {
        EListCourseAssignment assigments = new EListCourseAssignment();

        using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MiroLia.Resources.JsonFiles.assigments.json"))
        {
            using (var reader = new StreamReader(stream))
            {
                assigments = JsonConvert.DeserializeObject<EListCourseAssignment>(reader.ReadToEnd());
            }
        }
        return assigments;     
    }
}
