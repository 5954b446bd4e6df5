namespace MiroLia.Services
{
    /// <summary>
    /// Base addresses for the two student services. Callers append the path segment and the email.
    /// </summary>
    public class APIUrl
    {
        public APIUrl()
        {
        }

        public static string urlAPIStudent = "https://sam.university.example/api/api/Students/";
        public static string urlAPIStudentTec = "https://sam-tec.university.example/api/api/Students/";
        /// <summary>
        /// Base address of the app's own backend, used by the ApiAccess clients.
        /// </summary>
        public static string urlApiAccess = "https://api.university.example/";
        /// <summary>
        /// Plain http, with the query value appended directly, so callers must URL-encode the data.
        /// </summary>
        public static string urlValidateStudent = "http://203.0.113.10:52934/Student/ValidateStudentEnrollment/?Data=";
    }
}
