/*
 * Shapes for deserializing course assignment JSON, where property names match the JSON keys. The
 * string properties start empty rather than null when their key is absent.
 */
namespace MiroLia.AssigmentCalendar.Models;

public class ECourseAssignment
{
    public int contextid { get; set; }
    public string modulename { get; set; } = string.Empty;
    public int id { get; set; }
    public string name { get; set; } = string.Empty;
    public int course { get; set; }
    public DateTime startdate { get; set; }
    public DateTime duedate { get; set; }
    public string intro { get; set; } = string.Empty;
    public string fullname { get; set; } = string.Empty;
    public string url { get; set; } = string.Empty;
}

public class EListCourseAssignment
{
    /// <summary>
    /// Unlike the strings, this list stays null when its key is absent.
    /// </summary>
    public List<ECourseAssignment> assigments { get; set; }
}
