/*
 * Builds the list of account receivables for the signed-in student while the view model is being
 * constructed. The user's email from the running App is sent to two student services in turn, each
 * through APIService.Get. Every returned entry becomes one EFinanciamientoList row with ₡-prefixed
 * amounts, a month-and-day due date and localized labels. Rows from both services go into one
 * collection, first service first. The requests are synchronous, so construction waits for both to
 * finish or fail.
 */
using CommunityToolkit.Maui;
using MiroLia.StudentFinancing.Models;
using MiroLia.Services;
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Web;

namespace MiroLia.StudentFinancing.ViewModel
{
    public class StudentFinancingViewModels : BaseViewModel
    {
        APIService _aPIService;
        public ObservableCollection<EFinanciamientoList> EFinanciamientoLists { get; set; }
        /// <summary>
        /// The constructor sets this to the no-financing text regardless of how many rows were
        /// loaded.
        /// </summary>
        public string title { get; set; }

        public StudentFinancingViewModels()
        {
            _aPIService = new APIService();
            this.EFinanciamientoLists = SetEFinancimientos();
            this.title = MiroLia.Resources.Strings.AppResources.WithoutFinancingLbl;
        }

        public EFinancimiento GetEFinancimiento(string email)
        {
            // The email is appended to the path as it is, e.g.
            // ".../Students/AccountReceivables/name@domain", with no URL encoding.
            var url = APIUrl.urlAPIStudent + "AccountReceivables/" + email;

            return _aPIService.Get<EFinancimiento>(url);
        }

        public EFinancimiento GetEFinancimientoTec(string email)
        {
            var url = APIUrl.urlAPIStudentTec + "AccountReceivables/" + email;

            return _aPIService.Get<EFinancimiento>(url);
        }

        /// <summary>
        /// Each service runs inside its own try, so a failed first request does not keep the second
        /// from being made; a failure is written to the console and leaves out that service's rows.
        /// </summary>
        public ObservableCollection<EFinanciamientoList> SetEFinancimientos()
        {
            var lis = new ObservableCollection<EFinanciamientoList>();

            // The as-cast yields null if Application.Current is not an App; reading UserEmail then
            // throws outside both try blocks, so construction fails.
            var UserEmail = (Application.Current as App).UserEmail;

            try
            {
                var list = new EFinancimiento();
                list = this.GetEFinancimiento(UserEmail);

                // A null body or a missing accountsReceivables field throws here and is caught
                // below, so this service adds no rows.
                foreach (var element in list.accountsReceivables)
                {
                    var Number = element.number;
                    // Amounts use the current culture's ToString with no grouping; e.g. under a
                    // culture with a period separator, 15000.5 becomes "₡ 15000.5".
                    var Total = "₡ " + element.total.ToString();
                    var Balance = "₡ " + element.balance.ToString();
                    // The "M" format gives month and day in the current culture, e.g. "March 5" in
                    // en-US; the year is dropped.
                    var DueDate = element.due_Date.ToString("M");
                    var TotalDebtLbl = MiroLia.Resources.Strings.AppResources.TotaldebtLbl;
                    var BalanceLbl = "Balance";
                    var DueDateLbl = MiroLia.Resources.Strings.AppResources.OldestInvoiceDueDate;
                    // E.g. number "123" gives the localized number label followed by ": 123".
                    var NumberLbl = MiroLia.Resources.Strings.AppResources.NumberLbl + ": " + Number;

                    var EFinanciamientoList = new EFinanciamientoList(Number, Total, Balance, DueDate, TotalDebtLbl, BalanceLbl, DueDateLbl, NumberLbl);

                    lis.Add(EFinanciamientoList);

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            try
            {
                var list = this.GetEFinancimientoTec(UserEmail);

                // Rows from this service are appended after the first service's rows, formatted
                // the same way.
                foreach (var element in list.accountsReceivables)
                {
                    var Number = element.number;
                    var Total = "₡ " + element.total.ToString();
                    var Balance = "₡ " + element.balance.ToString();
                    var DueDate = element.due_Date.ToString("M");
                    var TotalDebtLbl = MiroLia.Resources.Strings.AppResources.TotaldebtLbl;
                    var BalanceLbl = "Balance";
                    var DueDateLbl = MiroLia.Resources.Strings.AppResources.OldestInvoiceDueDate;
                    var NumberLbl = MiroLia.Resources.Strings.AppResources.NumberLbl + ": " + Number;

                    var EFinanciamientoList = new EFinanciamientoList(Number, Total, Balance, DueDate, TotalDebtLbl, BalanceLbl, DueDateLbl, NumberLbl);

                    lis.Add(EFinanciamientoList);

                }



            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // Empty when both services fail or return no entries.
            return lis;
        }

        
    }
}
