/*
 * Reads a JSON list of course assignments embedded in the assembly as a manifest resource and
 * deserializes it with Newtonsoft.Json. It then keeps only the entries whose modulename is
 * "assign". The constructor does this once, so listCourseAssignments holds the filtered list from
 * construction on.
 */
namespace MiroLia.CourseAssignment.ViewModel;
using MiroLia.CourseAssignment.Models;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using MiroLia.Services;

public class CourseAssignmentViewModel {
    public List<ECourseAssignment> listCourseAssignments {get; set;}
    public CourseAssignmentViewModel() {
        listCourseAssignments = GetCourseAssignments();
    }

    public List<ECourseAssignment> GetCourseAssignments() {
        // The match is exact and case-sensitive, and entries with any other module name are
        // dropped.
        return GetStudentAssigments().assigments.Where(data => data.modulename == "assign").ToList();
    }
    private EListCourseAssignment GetStudentAssigments() {
        EListCourseAssignment listCourseAssignment = new EListCourseAssignment();
        var assembly = Assembly.GetExecutingAssembly();
        // GetManifestResourceStream returns null when no resource has this name, and the
        // StreamReader constructor then throws.
        using (Stream stream = assembly.GetManifestResourceStream("MiroLia.CourseAssignment.AssigmentJsonData.assigments.json"))
        using (StreamReader reader = new StreamReader(stream))
        {
            listCourseAssignment = JsonConvert.DeserializeObject<EListCourseAssignment>(reader.ReadToEnd());
        }
        return listCourseAssignment;
    }
}
