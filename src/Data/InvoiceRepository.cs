/*
 * Reads and writes invoices and their line items through the shared DatabaseService. Save writes
 * the header and replaces the items inside one transaction, then logs an activity entry;
 * UpdatePayment changes only the payment fields and also logs. The list and history queries each
 * use one SQL text with optional filters, where a null child or an empty string switches a filter
 * off. GetInvoice loads the header and then its items on the same connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Data
{
    /// <summary>
    /// Each method opens its own connection, so separate calls never share a transaction.
    /// </summary>
    public sealed class InvoiceRepository
    {
        private readonly DatabaseService _database;

        public InvoiceRepository(DatabaseService database)
        {
            _database = database;
        }

        public int GetInvoiceCount()
        {
            return Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(*) FROM Invoices"));
        }

        public string GenerateNextInvoiceNumber()
        {
            // COALESCE covers an empty table, where MAX gives NULL, so the next value is 1. With a
            // highest InvoiceId of 41 the value is 42. The value follows the highest row id, not
            // the InvoiceNumber values already stored.
            var nextValue = Convert.ToInt32(_database.ExecuteScalar("SELECT COALESCE(MAX(InvoiceId), 0) + 1 FROM Invoices"));
            // The 000000 format pads to six digits, so 42 becomes INV-000042; values of a million
            // or more print all their digits.
            return "INV-" + nextValue.ToString("000000");
        }

        /// <summary>
        /// A null childId, a null or empty paymentStatus, or a null date each drop that filter. A
        /// date range keeps only invoices whose whole billing period lies inside it, comparing ISO
        /// text. Results come newest-created first.
        /// </summary>
        public List<InvoiceListRow> GetInvoices(int? childId, string paymentStatus, DateTime? fromDate, DateTime? toDate)
        {
            var rows = new List<InvoiceListRow>();
            const string sql = @"
SELECT i.InvoiceId, i.InvoiceNumber, c.FullName AS ChildName,
       i.BillingPeriodFrom, i.BillingPeriodTo, i.TotalAmount, i.PaymentStatus, i.PaymentDate, i.PaymentMode, i.CreatedOn
FROM Invoices i
INNER JOIN Children c ON c.ChildId = i.ChildId
WHERE (@childId IS NULL OR i.ChildId = @childId)
  AND (@paymentStatus = '' OR i.PaymentStatus = @paymentStatus)
  AND (@fromDate = '' OR i.BillingPeriodFrom >= @fromDate)
  AND (@toDate = '' OR i.BillingPeriodTo <= @toDate)
ORDER BY i.CreatedOn DESC";

            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                // DBNull makes @childId IS NULL true, so every row passes the child test; the cast
                // to object lets ?? combine the int? with DBNull.
                command.Parameters.AddWithValue("@childId", (object)childId ?? DBNull.Value);
                command.Parameters.AddWithValue("@paymentStatus", paymentStatus ?? string.Empty);
                command.Parameters.AddWithValue("@fromDate", fromDate.HasValue ? DatabaseService.ToIsoDate(fromDate.Value) : string.Empty);
                command.Parameters.AddWithValue("@toDate", toDate.HasValue ? DatabaseService.ToIsoDate(toDate.Value) : string.Empty);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // PaymentDate may be NULL and maps to a null DateTime?, while a NULL
                        // PaymentMode becomes an empty string through Convert.ToString.
                        rows.Add(new InvoiceListRow
                        {
                            InvoiceId = Convert.ToInt32(reader["InvoiceId"]),
                            InvoiceNumber = Convert.ToString(reader["InvoiceNumber"]),
                            ChildName = Convert.ToString(reader["ChildName"]),
                            BillingPeriodFrom = DateTime.Parse(Convert.ToString(reader["BillingPeriodFrom"])),
                            BillingPeriodTo = DateTime.Parse(Convert.ToString(reader["BillingPeriodTo"])),
                            TotalAmount = Convert.ToDecimal(reader["TotalAmount"]),
                            PaymentStatus = Convert.ToString(reader["PaymentStatus"]),
                            PaymentDate = reader["PaymentDate"] == DBNull.Value
                                ? (DateTime?)null
                                : DateTime.Parse(Convert.ToString(reader["PaymentDate"])),
                            PaymentMode = Convert.ToString(reader["PaymentMode"]),
                            CreatedOn = DateTime.Parse(Convert.ToString(reader["CreatedOn"]))
                        });
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns null when no invoice has this id. Otherwise returns the header with its items in
        /// InvoiceItemId order, which is the order they were inserted. Both queries share one
        /// connection.
        /// </summary>
        public InvoiceRecord GetInvoice(int invoiceId)
        {
            using (var connection = _database.OpenConnection())
            {
                InvoiceRecord invoice = null;

                using (var command = new SQLiteCommand(@"
SELECT InvoiceId, InvoiceNumber, ChildId, BillingPeriodFrom, BillingPeriodTo, Subtotal, DiscountAmount,
       LateFee, TotalAmount, PaymentStatus, PaymentDate, PaymentMode, Notes, CreatedOn, UpdatedOn
FROM Invoices
WHERE InvoiceId = @invoiceId", connection))
                {
                    command.Parameters.AddWithValue("@invoiceId", invoiceId);
                    using (var reader = command.ExecuteReader())
                    {
                        // InvoiceId is the primary key, so at most one row matches and a single
                        // Read is enough.
                        if (reader.Read())
                        {
                            invoice = new InvoiceRecord
                            {
                                InvoiceId = Convert.ToInt32(reader["InvoiceId"]),
                                InvoiceNumber = Convert.ToString(reader["InvoiceNumber"]),
                                ChildId = Convert.ToInt32(reader["ChildId"]),
                                BillingPeriodFrom = DateTime.Parse(Convert.ToString(reader["BillingPeriodFrom"])),
                                BillingPeriodTo = DateTime.Parse(Convert.ToString(reader["BillingPeriodTo"])),
                                Subtotal = Convert.ToDecimal(reader["Subtotal"]),
                                DiscountAmount = Convert.ToDecimal(reader["DiscountAmount"]),
                                LateFee = Convert.ToDecimal(reader["LateFee"]),
                                TotalAmount = Convert.ToDecimal(reader["TotalAmount"]),
                                PaymentStatus = Convert.ToString(reader["PaymentStatus"]),
                                PaymentDate = reader["PaymentDate"] == DBNull.Value
                                    ? (DateTime?)null
                                    : DateTime.Parse(Convert.ToString(reader["PaymentDate"])),
                                PaymentMode = Convert.ToString(reader["PaymentMode"]),
                                Notes = Convert.ToString(reader["Notes"]),
                                CreatedOn = DateTime.Parse(Convert.ToString(reader["CreatedOn"])),
                                UpdatedOn = DateTime.Parse(Convert.ToString(reader["UpdatedOn"]))
                            };
                        }
                    }
                }

                if (invoice == null)
                {
                    return null;
                }

                using (var itemCommand = new SQLiteCommand(@"
SELECT InvoiceItemId, InvoiceId, Description, Amount
FROM InvoiceItems
WHERE InvoiceId = @invoiceId
ORDER BY InvoiceItemId", connection))
                {
                    itemCommand.Parameters.AddWithValue("@invoiceId", invoiceId);
                    using (var reader = itemCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            invoice.Items.Add(new InvoiceItemRecord
                            {
                                InvoiceItemId = Convert.ToInt32(reader["InvoiceItemId"]),
                                InvoiceId = Convert.ToInt32(reader["InvoiceId"]),
                                Description = Convert.ToString(reader["Description"]),
                                Amount = Convert.ToDecimal(reader["Amount"])
                            });
                        }
                    }
                }

                return invoice;
            }
        }

        /// <summary>
        /// InvoiceId 0 marks a new invoice to insert; any other value updates that row. Items are
        /// rewritten on every save: for an update the old rows are deleted and the current Items
        /// list is inserted, so item ids change each time and an empty list leaves the invoice with
        /// no items.
        /// </summary>
        public void Save(InvoiceRecord invoice)
        {
            // Header and items share one transaction; if any statement throws, disposing the
            // transaction before Commit rolls back every change made here.
            using (var connection = _database.OpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                // One timestamp serves both CreatedOn and UpdatedOn, so they match on a new
                // invoice.
                var now = DateTime.Now;

                if (invoice.InvoiceId == 0)
                {
                    using (var insert = new SQLiteCommand(@"
INSERT INTO Invoices(InvoiceNumber, ChildId, BillingPeriodFrom, BillingPeriodTo, Subtotal, DiscountAmount,
                     LateFee, TotalAmount, PaymentStatus, PaymentDate, PaymentMode, Notes, CreatedOn, UpdatedOn)
VALUES(@invoiceNumber, @childId, @from, @to, @subtotal, @discount, @lateFee, @total, @paymentStatus,
       @paymentDate, @paymentMode, @notes, @createdOn, @updatedOn);
SELECT last_insert_rowid();", connection, transaction))
                    {
                        Fill(insert, invoice, now);
                        // The batch ends with SELECT last_insert_rowid(), so ExecuteScalar returns
                        // the new row's id, which is written back for the item inserts and the
                        // log. A duplicate InvoiceNumber fails the UNIQUE constraint here.
                        invoice.InvoiceId = Convert.ToInt32(insert.ExecuteScalar());
                    }
                }
                else
                {
                    using (var update = new SQLiteCommand(@"
UPDATE Invoices
SET InvoiceNumber = @invoiceNumber, ChildId = @childId, BillingPeriodFrom = @from, BillingPeriodTo = @to,
    Subtotal = @subtotal, DiscountAmount = @discount, LateFee = @lateFee, TotalAmount = @total,
    PaymentStatus = @paymentStatus, PaymentDate = @paymentDate, PaymentMode = @paymentMode, Notes = @notes,
    UpdatedOn = @updatedOn
WHERE InvoiceId = @invoiceId", connection, transaction))
                    {
                        // The UPDATE does not set CreatedOn, so the stored creation time stays as
                        // first written.
                        Fill(update, invoice, now);
                        update.Parameters.AddWithValue("@invoiceId", invoice.InvoiceId);
                        update.ExecuteNonQuery();
                    }

                    using (var deleteItems = new SQLiteCommand("DELETE FROM InvoiceItems WHERE InvoiceId = @invoiceId", connection, transaction))
                    {
                        deleteItems.Parameters.AddWithValue("@invoiceId", invoice.InvoiceId);
                        deleteItems.ExecuteNonQuery();
                    }
                }

                // A null description is stored as an empty string, because Description is NOT
                // NULL.
                foreach (var item in invoice.Items)
                {
                    using (var insertItem = new SQLiteCommand(@"
INSERT INTO InvoiceItems(InvoiceId, Description, Amount)
VALUES(@invoiceId, @description, @amount)", connection, transaction))
                    {
                        insertItem.Parameters.AddWithValue("@invoiceId", invoice.InvoiceId);
                        insertItem.Parameters.AddWithValue("@description", item.Description ?? string.Empty);
                        insertItem.Parameters.AddWithValue("@amount", item.Amount);
                        insertItem.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }

            // Runs after the transaction is committed and disposed, on its own connection, so the
            // log row exists only for a committed invoice, and a failure here leaves the invoice
            // saved.
            _database.LogActivity("Invoice", invoice.InvoiceId, "Invoice saved: " + invoice.InvoiceNumber + " (" + invoice.PaymentStatus + ")");
        }

        /// <summary>
        /// Changes only PaymentStatus, PaymentDate, PaymentMode and UpdatedOn; amounts and items
        /// stay as they are. A null paymentDate stores NULL and clears any earlier date, and a null
        /// paymentMode is stored as an empty string.
        /// </summary>
        public void UpdatePayment(int invoiceId, string status, DateTime? paymentDate, string paymentMode)
        {
            _database.ExecuteNonQuery(@"
UPDATE Invoices
SET PaymentStatus = @paymentStatus, PaymentDate = @paymentDate, PaymentMode = @paymentMode, UpdatedOn = @updatedOn
WHERE InvoiceId = @invoiceId",
                new SQLiteParameter("@paymentStatus", status),
                new SQLiteParameter("@paymentDate", paymentDate.HasValue ? (object)DatabaseService.ToIsoDate(paymentDate.Value) : DBNull.Value),
                new SQLiteParameter("@paymentMode", paymentMode ?? string.Empty),
                new SQLiteParameter("@updatedOn", DatabaseService.ToIsoDateTime(DateTime.Now)),
                new SQLiteParameter("@invoiceId", invoiceId));
            // The message names the numeric id, not the InvoiceNumber. The affected row count is
            // not checked, so the entry is written even when no invoice has that id.
            _database.LogActivity("Payment", invoiceId, "Payment updated: invoice " + invoiceId + " " + status);
        }

        /// <summary>
        /// Unlike GetInvoices, the date range tests the day each invoice was created rather than
        /// its billing period, and payment mode can also filter. ParentName comes through a LEFT
        /// JOIN: a child with no guardian row gets an empty name, and a child with several gets one
        /// result row per guardian.
        /// </summary>
        public List<PaymentHistoryItem> GetPaymentHistory(int? childId, string paymentMode, string paymentStatus, DateTime? fromDate, DateTime? toDate)
        {
            var rows = new List<PaymentHistoryItem>();
            const string sql = @"
SELECT i.InvoiceId, i.InvoiceNumber, c.FullName AS ChildName, g.GuardianName AS ParentName,
       i.TotalAmount, i.PaymentStatus, i.PaymentDate, i.PaymentMode, i.CreatedOn
FROM Invoices i
INNER JOIN Children c ON c.ChildId = i.ChildId
LEFT JOIN GuardianInfo g ON g.ChildId = c.ChildId
WHERE (@childId IS NULL OR i.ChildId = @childId)
  AND (@paymentMode = '' OR i.PaymentMode = @paymentMode)
  AND (@paymentStatus = '' OR i.PaymentStatus = @paymentStatus)
  AND (@fromDate = '' OR DATE(i.CreatedOn) >= @fromDate)
  AND (@toDate = '' OR DATE(i.CreatedOn) <= @toDate)
ORDER BY i.CreatedOn DESC";

            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@childId", (object)childId ?? DBNull.Value);
                command.Parameters.AddWithValue("@paymentMode", paymentMode ?? string.Empty);
                command.Parameters.AddWithValue("@paymentStatus", paymentStatus ?? string.Empty);
                // DATE() in the SQL drops CreatedOn's time, so both bounds are inclusive: an
                // invoice created late in the evening of toDate still matches.
                command.Parameters.AddWithValue("@fromDate", fromDate.HasValue ? DatabaseService.ToIsoDate(fromDate.Value) : string.Empty);
                command.Parameters.AddWithValue("@toDate", toDate.HasValue ? DatabaseService.ToIsoDate(toDate.Value) : string.Empty);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new PaymentHistoryItem
                        {
                            InvoiceId = Convert.ToInt32(reader["InvoiceId"]),
                            InvoiceNumber = Convert.ToString(reader["InvoiceNumber"]),
                            ChildName = Convert.ToString(reader["ChildName"]),
                            ParentName = Convert.ToString(reader["ParentName"]),
                            TotalAmount = Convert.ToDecimal(reader["TotalAmount"]),
                            PaymentStatus = Convert.ToString(reader["PaymentStatus"]),
                            PaymentDate = reader["PaymentDate"] == DBNull.Value
                                ? (DateTime?)null
                                : DateTime.Parse(Convert.ToString(reader["PaymentDate"])),
                            PaymentMode = Convert.ToString(reader["PaymentMode"]),
                            CreatedOn = DateTime.Parse(Convert.ToString(reader["CreatedOn"]))
                        });
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Binds the parameters shared by the insert and the update, applying defaults. A null
        /// PaymentStatus is stored as Unpaid, which the dashboard counts, and a null PaymentMode or
        /// Notes becomes an empty string. A CreatedOn left at default(DateTime) takes now, so a new
        /// invoice gets its save time.
        /// </summary>
        private static void Fill(SQLiteCommand command, InvoiceRecord invoice, DateTime now)
        {
            command.Parameters.AddWithValue("@invoiceNumber", invoice.InvoiceNumber);
            command.Parameters.AddWithValue("@childId", invoice.ChildId);
            command.Parameters.AddWithValue("@from", DatabaseService.ToIsoDate(invoice.BillingPeriodFrom));
            command.Parameters.AddWithValue("@to", DatabaseService.ToIsoDate(invoice.BillingPeriodTo));
            command.Parameters.AddWithValue("@subtotal", invoice.Subtotal);
            command.Parameters.AddWithValue("@discount", invoice.DiscountAmount);
            command.Parameters.AddWithValue("@lateFee", invoice.LateFee);
            command.Parameters.AddWithValue("@total", invoice.TotalAmount);
            command.Parameters.AddWithValue("@paymentStatus", invoice.PaymentStatus ?? "Unpaid");
            // Only the day of the payment date is kept; the cast to object lets the string and
            // DBNull share one conditional.
            command.Parameters.AddWithValue("@paymentDate", invoice.PaymentDate.HasValue ? (object)DatabaseService.ToIsoDate(invoice.PaymentDate.Value) : DBNull.Value);
            command.Parameters.AddWithValue("@paymentMode", invoice.PaymentMode ?? string.Empty);
            command.Parameters.AddWithValue("@notes", invoice.Notes ?? string.Empty);
            command.Parameters.AddWithValue("@createdOn", DatabaseService.ToIsoDateTime(invoice.CreatedOn == default(DateTime) ? now : invoice.CreatedOn));
            command.Parameters.AddWithValue("@updatedOn", DatabaseService.ToIsoDateTime(now));
        }
    }

    /// <summary>
    /// Flat row for the invoice list, filled once per match by GetInvoices. It carries the child's
    /// name instead of the child id, and only the total amount rather than the individual amounts
    /// or the items.
    /// </summary>
    public sealed class InvoiceListRow
    {
        private int _invoiceId;
        private string _invoiceNumber;
        private string _childName;
        private DateTime _billingPeriodFrom;
        private DateTime _billingPeriodTo;
        private decimal _totalAmount;
        private string _paymentStatus;
        private DateTime? _paymentDate;
        private string _paymentMode;
        private DateTime _createdOn;

        public int InvoiceId { get => _invoiceId; set => _invoiceId = value; }
        public string InvoiceNumber { get => _invoiceNumber; set => _invoiceNumber = value; }
        public string ChildName { get => _childName; set => _childName = value; }
        public DateTime BillingPeriodFrom { get => _billingPeriodFrom; set => _billingPeriodFrom = value; }
        public DateTime BillingPeriodTo { get => _billingPeriodTo; set => _billingPeriodTo = value; }
        public decimal TotalAmount { get => _totalAmount; set => _totalAmount = value; }
        public string PaymentStatus { get => _paymentStatus; set => _paymentStatus = value; }
        public DateTime? PaymentDate { get => _paymentDate; set => _paymentDate = value; }
        public string PaymentMode { get => _paymentMode; set => _paymentMode = value; }
        public DateTime CreatedOn { get => _createdOn; set => _createdOn = value; }
    }
}
