/*
 * Holds one course row of a student's schedule, as fetched through ListGet in
 * CourseStudentViewModel. String fields start as empty strings rather than null before values are
 * copied into display objects.
 */
namespace MiroLia.CourseStudent.Models;

public class EInformacionCursoXEstudiante {
    public string class_Schedule_GUID { get; set; } = string.Empty;
    public int year { get; set; }
    public string course_ID { get; set; } = string.Empty;
    public string period { get; set; } = string.Empty;
    public string course_Name { get; set; } = string.Empty;
    public string schedule_Desc { get; set; } = string.Empty;
    public string professor_Name { get; set; } = string.Empty;
    public string grade { get; set; } = string.Empty;
    public string moodle_Course_Name { get; set; } = string.Empty;
}
