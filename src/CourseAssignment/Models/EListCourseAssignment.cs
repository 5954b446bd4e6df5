/*
 * Wraps a list of assignments; the list is null until set.
 */
using System.Collections.Generic;

namespace MiroLia.CourseAssignment.Models
{
    public class EListCourseAssignment
    {
        public List<ECourseAssignment> assigments { get; set; }
    }
}
