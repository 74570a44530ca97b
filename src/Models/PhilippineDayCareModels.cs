/*
 * Plain data holders with settable properties and no logic: rows for a payment history list, the
 * filters of a report request, a stored trial-license record and a trial status summary.
 */
using System;

namespace DayCareRecordingPelviTor.Models
{
    public sealed class PaymentHistoryItem
    {
        public int InvoiceId { get; set; }
        public string InvoiceNumber { get; set; }
        public string ChildName { get; set; }
        public string ParentName { get; set; }
        public decimal TotalAmount { get; set; }
        public string PaymentStatus { get; set; }
        /// <summary>
        /// Nullable, so a history row can carry no payment date.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public string PaymentMode { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public sealed class ReportRequest
    {
        public string ReportType { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        /// <summary>
        /// Nullable, so a report request may name a single child or no child at all.
        /// </summary>
        public int? ChildId { get; set; }
        public string Status { get; set; }
        public string PaymentMode { get; set; }
    }

    public sealed class TrialLicenseInfoRecord
    {
        public int TrialLicenseInfoId { get; set; }
        public DateTime TrialStartDate { get; set; }
        public DateTime TrialEndDate { get; set; }
        public bool IsActivated { get; set; }
        public string MachineFingerprint { get; set; }
        public string ComputerCode { get; set; }
        public string ActivationStateBlob { get; set; }
        public DateTime LastCheckedOn { get; set; }
    }

    /// <summary>
    /// Each blocking reason has its own flag, so a status can report several of them at the same
    /// time.
    /// </summary>
    public sealed class TrialStatus
    {
        public bool IsLicensed { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsExpiredByDate { get; set; }
        public bool IsBlockedByChildLimit { get; set; }
        public bool IsBlockedByInvoiceLimit { get; set; }
        public int RemainingDays { get; set; }
        public string StatusMessage { get; set; }
    }
}
