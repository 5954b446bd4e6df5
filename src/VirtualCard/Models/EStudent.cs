/*
 * Data shapes for a student lookup response: a wrapper holding a list of student records whose
 * text fields all default to empty.
 */
namespace MiroLia.VirtualCard.Models
{
    public class EResponseStudentData
    {
        /// <summary>
        /// Has no initializer, so it stays null unless set.
        /// </summary>
        public List<EStudent> students { get; set; }
    }

    public class EStudent
    {
        public string student_ID { get; set; } = string.Empty;
        public string iD_Number { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string Description_Official_Documents { get; set; } = string.Empty;
        public string student_GUID { get; set; } = string.Empty;
        public string institutional_Email { get; set; } = string.Empty;
        public string picture { get; set; } = string.Empty;
    }
}
