/*
 * Shapes the JSON of an account-receivables response: EFinancimiento wraps a list of
 * AccountsReceivable, each with a number, total, balance and due date.
 */
using System;
using System.Collections.Generic;

namespace MiroLia.StudentFinancing.Models
{
    public class AccountsReceivable
    {
        public string number { get; set; }
        public Double total { get; set; }
        public Double balance { get; set; }
        public DateTime due_Date { get; set; }
    }

    public class EFinancimiento
    {
        public List<AccountsReceivable> accountsReceivables { get; set; }
    }
}
