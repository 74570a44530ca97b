/*
 * Keeps application settings as key-value text rows. EnsureDefaults adds any missing keys with
 * starting values and leaves saved values alone, GetAll reads every row into a dictionary, and
 * Save writes a dictionary back in one transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace DayCareRecordingPelviTor.Data
{
    public sealed class SettingsRepository
    {
        private readonly DatabaseService _database;

        public SettingsRepository(DatabaseService database)
        {
            _database = database;
        }

        public void EnsureDefaults()
        {
            var defaults = new Dictionary<string, string>
            {
                { "CenterName", "Day Care Centre" },
                { "Address", string.Empty },
                { "Phone", string.Empty },
                { "Currency", "GBP" },
                { "CurrencySymbol", "£" },
                { "LogoPath", string.Empty },
                { "ReceiptTemplate", "Thank you for choosing our child day care service." },
                { "Email", string.Empty },
                { "PaymentNotes", string.Empty },
                { "LicenseNotes", string.Empty }
            };

            // INSERT OR IGNORE skips a key that already exists, so running this on every start
            // keeps user edits. Each insert runs on its own connection through ExecuteNonQuery.
            foreach (var item in defaults)
            {
                _database.ExecuteNonQuery("INSERT OR IGNORE INTO Settings(SettingKey, SettingValue) VALUES(@key, @value)",
                    new SQLiteParameter("@key", item.Key),
                    new SQLiteParameter("@value", item.Value));
            }
        }

        public Dictionary<string, string> GetAll()
        {
            var values = new Dictionary<string, string>();
            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand("SELECT SettingKey, SettingValue FROM Settings", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // SettingKey is the primary key, so each key appears once, and SettingValue is
                    // NOT NULL, so GetString never reads a NULL.
                    values[reader.GetString(0)] = reader.GetString(1);
                }
            }

            return values;
        }

        /// <summary>
        /// Upserts each entry: new keys are inserted and existing ones overwritten, while keys
        /// absent from the dictionary stay as stored. A null value is saved as an empty string to
        /// satisfy NOT NULL, and a failure before Commit rolls back the whole batch.
        /// </summary>
        public void Save(Dictionary<string, string> settings)
        {
            using (var connection = _database.OpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var item in settings)
                {
                    using (var command = new SQLiteCommand(@"
INSERT INTO Settings(SettingKey, SettingValue) VALUES(@key, @value)
ON CONFLICT(SettingKey) DO UPDATE SET SettingValue = excluded.SettingValue", connection, transaction))
                    {
                        command.Parameters.AddWithValue("@key", item.Key);
                        command.Parameters.AddWithValue("@value", item.Value ?? string.Empty);
                        command.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
            }
        }
    }
}
