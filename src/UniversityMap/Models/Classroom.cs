/*
 * Shapes a campus classroom JSON resource: WrpClassrooms wraps Classrooms, which holds a list of
 * rooms. UniversityMapViewModel derives building from the name's first letter.
 */
using System.Collections.Generic;

namespace MiroLia.UniversityMap.Models
{
    public class ListClassroom
    {
        public string name { get; set; }
        public string number { get; set; }
        public string floor { get; set; }
        public string building { get; set; }
    }

    public class Classrooms
    {
        public List<ListClassroom> listClassrooms { get; set; }
    }

    public class WrpClassrooms
    {
        public Classrooms classrooms { get; set; }
    }
}
