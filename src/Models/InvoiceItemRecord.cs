/*
 * One invoice line, with a description and an amount, tied to its invoice by InvoiceId.
 */
namespace DayCareRecordingPelviTor.Models
{
    public sealed class InvoiceItemRecord
    {
        public int InvoiceItemId { get; set; }

        public int InvoiceId { get; set; }

        public string Description { get; set; }

        public decimal Amount { get; set; }
    }
}
