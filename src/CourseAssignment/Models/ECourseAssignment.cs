/*
 * Holds one assignment's details as plain settable properties, with no validation or logic of its
 * own.
 */
namespace MiroLia.CourseAssignment.Models
{
    public class ECourseAssignment
    {
        public string modulename { get; set; }
        public int contextid { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public int course { get; set; }
        public string intro { get; set; }
        public string fullname { get; set; }

        /// <summary>
        /// Dates stay raw strings; nothing here parses or checks them.
        /// </summary>
        public string startdate { get; set; }
        public string duedate { get; set; }
        public string url { get; set; }
    }
}
