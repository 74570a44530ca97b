/*
 * Reads and writes one stored trial license record in an SQLite database through a shared
 * DatabaseService. Get opens a connection, runs a query and maps only the first row into a
 * TrialLicenseInfoRecord, returning null when the query yields no rows. Save sends a record's
 * fields as parameters of a single non-query command, writing dates as ISO text, the activation
 * flag as 1 or 0, and null strings as empty ones.
 */
using System;
using System.Data.SQLite;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Data
{
    public sealed class TrialLicenseRepository
    {
        private readonly DatabaseService _database;

        public TrialLicenseRepository(DatabaseService database)
        {
            _database = database;
        }

        public TrialLicenseInfoRecord Get()
        {
            using (SQLiteConnection connection = _database.OpenConnection())
            using (SQLiteCommand command = new SQLiteCommand(a.j.얖얣(), connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                // Any rows after the first are ignored, and an empty result gives null, so callers
                // must handle a missing record.
                if (!reader.Read())
                    return null;

                // IsActivated is true only when the stored value converts to exactly 1, so 0 or 2
                // both read as false. DateTime.Parse throws FormatException on unreadable date
                // text instead of returning null.
                return new TrialLicenseInfoRecord
                {
                    TrialLicenseInfoId = Convert.ToInt32(reader[a.j.얖엿()]),
                    TrialStartDate = DateTime.Parse(Convert.ToString(reader[a.j.얖얔()])),
                    TrialEndDate = DateTime.Parse(Convert.ToString(reader[a.j.얖엸()])),
                    IsActivated = Convert.ToInt32(reader[a.j.얖옑()]) == 1,
                    MachineFingerprint = Convert.ToString(reader[a.j.얖엪()]),
                    ComputerCode = Convert.ToString(reader[a.j.얖엖()]),
                    ActivationStateBlob = Convert.ToString(reader[a.j.얖언()]),
                    LastCheckedOn = DateTime.Parse(Convert.ToString(reader[a.j.얖엦()])),
                };
            }
        }

        public void Save(TrialLicenseInfoRecord record)
        {
            // LastCheckedOn goes through ToIsoDateTime, unlike the two trial dates, which use
            // ToIsoDate.
            _database.ExecuteNonQuery(
                a.j.얖얶(),
                new SQLiteParameter(a.j.얖엺(), DatabaseService.ToIsoDate(record.TrialStartDate)),
                new SQLiteParameter(a.j.얖얥(), DatabaseService.ToIsoDate(record.TrialEndDate)),
                new SQLiteParameter(a.j.얖엋(), record.IsActivated ? 1 : 0),
                new SQLiteParameter(a.j.얖역(), record.MachineFingerprint ?? string.Empty),
                new SQLiteParameter(a.j.얖얫(), record.ComputerCode ?? string.Empty),
                new SQLiteParameter(a.j.얖얡(), record.ActivationStateBlob ?? string.Empty),
                new SQLiteParameter(a.j.얖엃(), DatabaseService.ToIsoDateTime(record.LastCheckedOn))
            );
        }
    }
}
