/*
 * Looks up one student by email, trying a primary endpoint and falling back to a second one. Each
 * fetch method appends the email to its base URL and returns null if the request throws, after
 * logging the message. SetStudentData chains the two and returns a student object in every case.
 */
using MiroLia.Services;
using MiroLia.VirtualCard.Models;
using System.Linq;

namespace MiroLia.VirtualCard.ViewModels
{
    public class VirtualCardViewModels
    {
        /// <summary>
        /// Shared by both fetch methods; created once per view-model instance.
        /// </summary>
        APIService APIService;

        public VirtualCardViewModels()
        {
            APIService = new APIService();
        }

        public EResponseStudentData GetResponseStudentData(string userEmailId)
        {
            try
            {
                string tempUrl = APIUrl.urlAPIStudent + userEmailId;
                EResponseStudentData tempEResponseStudentData = APIService.Get<EResponseStudentData>(tempUrl);
                return tempEResponseStudentData;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            // Reached only when the request throws; SetStudentData treats null as a failed lookup.
            return null;
        }

        public EResponseStudentData GetResponseStudentTecData(string userEmailId)
        {
            try
            {
                string tempUrl = APIUrl.urlAPIStudentTec + userEmailId;
                EResponseStudentData tempEResponseStudentData = APIService.Get<EResponseStudentData>(tempUrl);
                return tempEResponseStudentData;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message ?? "");
            }
            return null;
        }

        public EStudent SetStudentData(string userEmailId)
        {
            EStudent tempEStudent = new();
            try
            {
                EResponseStudentData tempEResponseStudentData = GetResponseStudentData(userEmailId);
                if (tempEResponseStudentData != null)
                {
                    // An empty list yields a blank student rather than null, and a null list
                    // throws into the catch below.
                    tempEStudent = tempEResponseStudentData.students.FirstOrDefault() ?? new EStudent();
                    return tempEStudent;
                }
                else
                {
                    // Queried only when the first lookup returned null, not when it returned an
                    // empty list.
                    EResponseStudentData tempEResponseStudentDataTec = GetResponseStudentTecData(userEmailId);
                    if (tempEResponseStudentDataTec != null)
                    {
                        tempEStudent = tempEResponseStudentDataTec.students.FirstOrDefault() ?? new EStudent();
                        return tempEStudent;
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            // Reached when both lookups return null or an exception is caught, giving a blank
            // student with empty fields.
            return tempEStudent;
        }
    }
}
