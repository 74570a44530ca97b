/*
 * Holds one invoice for a child over a billing period, with its amounts, payment details and line
 * items.
 */
using System;
using System.Collections.Generic;

namespace DayCareRecordingPelviTor.Models
{
    public sealed class InvoiceRecord
    {
        public int InvoiceId { get; set; }

        public string InvoiceNumber { get; set; }

        public int ChildId { get; set; }

        public DateTime BillingPeriodFrom { get; set; }

        public DateTime BillingPeriodTo { get; set; }

        public decimal Subtotal { get; set; }

        public decimal DiscountAmount { get; set; }

        public decimal LateFee { get; set; }

        /// <summary>
        /// Stored as its own value; nothing here derives it from Subtotal, DiscountAmount and
        /// LateFee.
        /// </summary>
        public decimal TotalAmount { get; set; }

        public string PaymentStatus { get; set; }

        /// <summary>
        /// Nullable, so an invoice may carry no payment date.
        /// </summary>
        public DateTime? PaymentDate { get; set; }

        public string PaymentMode { get; set; }

        public string Notes { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Starts as an empty list, so items can be added to a new invoice without a null check.
        /// </summary>
        public List<InvoiceItemRecord> Items { get; set; } = new List<InvoiceItemRecord>();
    }
}
