/*
 * Carries summary counts of children, attendance and invoices, plus a list of recent activity
 * lines.
 */
using System.Collections.Generic;

namespace DayCareRecordingPelviTor.Models
{
    public sealed class DashboardSnapshot
    {
        private readonly List<string> _recentActivity = new List<string>();

        public int TotalActiveChildren { get; set; }

        public int PresentToday { get; set; }

        public int AbsentToday { get; set; }

        public int UnpaidInvoiceCount { get; set; }

        public int PaidInvoiceCount { get; set; }

        /// <summary>
        /// Getter-only, so callers add to the list created with the object and cannot replace it.
        /// </summary>
        public List<string> RecentActivity => _recentActivity;
    }
}
