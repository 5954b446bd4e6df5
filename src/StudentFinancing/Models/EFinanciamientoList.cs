/*
 * Holds one display row for a student's account receivable. Every value is already formatted text,
 * paired with the label shown beside it. StudentFinancingViewModels builds these rows from
 * AccountsReceivable data and exposes them through an observable collection.
 */
namespace MiroLia.StudentFinancing.Models
{
    public class EFinanciamientoList
    {
        public EFinanciamientoList(string number, string total, string balance, string dueDate, string totalDebtLbl, string balanceLbl, string dueDateLbl, string numberLbl)
        {
            Number = number;
            Total = total;
            Balance = balance;
            DueDate = dueDate;
            TotalDebtLbl = totalDebtLbl;
            BalanceLbl = balanceLbl;
            DueDateLbl = dueDateLbl;
            NumberLbl = numberLbl;
        }

        public string Number { get; set; }
        public string Total { get; set; }
        public string Balance { get; set; }
        public string DueDate { get; set; }
        public string TotalDebtLbl { get; set; }
        public string BalanceLbl { get; set; }
        public string DueDateLbl { get; set; }

        public string NumberLbl { get; set; }
    }
}
