/*
 * Holds a yearly expense percentage and a trailing commission behind a one-way read-only flag. An
 * object built with no arguments can be filled through the two setters and then frozen with
 * MakeReadonly. One built with both values starts frozen. Once frozen, each setter throws instead
 * of changing its value.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public class AaopInfo
    {
        public double YearlyExpensePercent { get; private set; }
        public double TrailingCommission { get; private set; }

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Both values stay 0 until the setters assign them.
        /// </summary>
        public AaopInfo()
        {
            this.IsReadOnly = false;
        }

        public AaopInfo(double yearlyExpensePercent, double trailingCommission)
        {
            this.IsReadOnly = true;
            this.YearlyExpensePercent = yearlyExpensePercent;
            this.TrailingCommission = trailingCommission;
        }

        /// <summary>
        /// No member sets the flag back to false, so freezing cannot be undone.
        /// </summary>
        public void MakeReadonly()
        {
            this.IsReadOnly = true;
        }

        public void SetYearlyExpensePercent(double yearlyExpensePercent)
        {
            if (IsReadOnly)
            {
                throw new System.Exception("Attempt to set property YearlyExpensePercent against read-only object of type AaopInfo.");
            }
            YearlyExpensePercent = yearlyExpensePercent;
        }

        public void SetTrailingCommission(double trailingCommission)
        {
            if (IsReadOnly)
            {
                throw new System.Exception("Attempt to set property TrailingCommission against read-only object of type AaopInfo.");
            }
            TrailingCommission = trailingCommission;
        }
    }
}
