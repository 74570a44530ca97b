/*
 * Stores and loads children together with a guardian and an emergency contact, using the shared
 * DatabaseService for connections and activity logging. GetChildren joins the three tables into
 * ChildProfile objects for searching and filtering, while GetLookupChildren reads only the
 * Children columns. Save writes the child first, creating it when its id is 0 so the new id is
 * available, then writes both related rows. The two private upsert helpers take the caller's
 * connection and transaction, so all three writes commit or roll back together.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Data
{
    public sealed class ChildRepository
    {
        private readonly DatabaseService _database;

        public ChildRepository(DatabaseService database)
        {
            _database = database;
        }

        /// <summary>
        /// A null searchText becomes an empty string, which disables the search. Otherwise the text
        /// is matched as a substring of the child's name, classroom group or guardian name, and any
        /// % or _ it contains act as LIKE wildcards. A null activeOnly sends -1 and returns both
        /// active and inactive children, while true or false sends 1 or 0 and filters on IsActive.
        /// For example, false returns only inactive children.
        /// </summary>
        public List<ChildProfile> GetChildren(string searchText, bool? activeOnly)
        {
            // The LEFT JOINs keep children that have no guardian or contact row. A child with
            // several rows in either table appears once for each combination. Results are ordered
            // by classroom group, then by name.
            const string sql = @"
SELECT c.ChildId, c.FullName, c.DateOfBirth, c.Allergies, c.ClassroomGroup, c.IsActive,
       c.CreatedOn, c.UpdatedOn,
       g.GuardianId, g.GuardianName, g.PhonePrimary, g.PhoneAlternate, g.Address, g.Relationship,
       e.EmergencyContactId, e.ContactName, e.Phone, e.Relationship AS EmergencyRelationship
FROM Children c
LEFT JOIN GuardianInfo g ON g.ChildId = c.ChildId
LEFT JOIN EmergencyContacts e ON e.ChildId = c.ChildId
WHERE (@SearchText = '' OR c.FullName LIKE '%' || @SearchText || '%' OR c.ClassroomGroup LIKE '%' || @SearchText || '%' OR g.GuardianName LIKE '%' || @SearchText || '%')
  AND (@ActiveOnly = -1 OR c.IsActive = @ActiveOnly)
ORDER BY c.ClassroomGroup, c.FullName;";

            var list = new List<ChildProfile>();
            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@SearchText", searchText ?? string.Empty);
                command.Parameters.AddWithValue("@ActiveOnly", activeOnly.HasValue ? (activeOnly.Value ? 1 : 0) : -1);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A missing guardian or contact still yields a non-null object, with id 0
                        // and empty-string text fields, because Convert.ToString maps DBNull to an
                        // empty string. DateOfBirth, CreatedOn and UpdatedOn go through
                        // DateTime.Parse, which throws if the stored text is empty or not a date.
                        list.Add(new ChildProfile
                        {
                            Child = new ChildRecord
                            {
                                ChildId = Convert.ToInt32(reader["ChildId"]),
                                FullName = Convert.ToString(reader["FullName"]),
                                DateOfBirth = DateTime.Parse(Convert.ToString(reader["DateOfBirth"])),
                                Allergies = Convert.ToString(reader["Allergies"]),
                                ClassroomGroup = Convert.ToString(reader["ClassroomGroup"]),
                                IsActive = Convert.ToInt32(reader["IsActive"]) == 1,
                                CreatedOn = DateTime.Parse(Convert.ToString(reader["CreatedOn"])),
                                UpdatedOn = DateTime.Parse(Convert.ToString(reader["UpdatedOn"]))
                            },
                            Guardian = new GuardianRecord
                            {
                                GuardianId = reader["GuardianId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["GuardianId"]),
                                ChildId = Convert.ToInt32(reader["ChildId"]),
                                GuardianName = Convert.ToString(reader["GuardianName"]),
                                PhonePrimary = Convert.ToString(reader["PhonePrimary"]),
                                PhoneAlternate = Convert.ToString(reader["PhoneAlternate"]),
                                Address = Convert.ToString(reader["Address"]),
                                Relationship = Convert.ToString(reader["Relationship"])
                            },
                            EmergencyContact = new EmergencyContactRecord
                            {
                                EmergencyContactId = reader["EmergencyContactId"] == DBNull.Value ? 0 : Convert.ToInt32(reader["EmergencyContactId"]),
                                ChildId = Convert.ToInt32(reader["ChildId"]),
                                ContactName = Convert.ToString(reader["ContactName"]),
                                Phone = Convert.ToString(reader["Phone"]),
                                Relationship = Convert.ToString(reader["EmergencyRelationship"])
                            }
                        });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Counts active children with one scalar query; inactive children are excluded.
        /// </summary>
        public int GetActiveChildCount()
        {
            return Convert.ToInt32(_database.ExecuteScalar("SELECT COUNT(1) FROM Children WHERE IsActive = 1;"));
        }

        /// <summary>
        /// True returns only active children; false returns all of them.
        /// </summary>
        public List<DayCareRecordingPelviTor.Models.ChildRecord> GetLookupChildren(bool activeOnly)
        {
            // When @ActiveFlag is 0, the first test is true and every row passes; when it is 1,
            // only rows with IsActive = 1 remain. No guardian or contact data is read here.
            const string sql = @"
SELECT ChildId, FullName, DateOfBirth, Allergies, ClassroomGroup, IsActive, CreatedOn, UpdatedOn
FROM Children
WHERE (@ActiveFlag = 0 OR IsActive = 1)
ORDER BY FullName;";

            var list = new List<DayCareRecordingPelviTor.Models.ChildRecord>();
            using (var connection = _database.OpenConnection())
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@ActiveFlag", activeOnly ? 1 : 0);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(new DayCareRecordingPelviTor.Models.ChildRecord
                        {
                            ChildId = Convert.ToInt32(reader["ChildId"]),
                            FullName = Convert.ToString(reader["FullName"]),
                            DateOfBirth = DateTime.Parse(Convert.ToString(reader["DateOfBirth"])),
                            Allergies = Convert.ToString(reader["Allergies"]),
                            ClassroomGroup = Convert.ToString(reader["ClassroomGroup"]),
                            IsActive = Convert.ToInt32(reader["IsActive"]) == 1,
                            CreatedOn = DateTime.Parse(Convert.ToString(reader["CreatedOn"])),
                            UpdatedOn = DateTime.Parse(Convert.ToString(reader["UpdatedOn"]))
                        });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// A null profile or a null Child is rejected before any connection opens. ChildId 0 means
        /// a new child, and the generated id is written back into profile.Child, so the caller's
        /// object holds it after the call.
        /// </summary>
        public void Save(ChildProfile profile)
        {
            if (profile == null || profile.Child == null)
            {
                throw new InvalidOperationException("A child profile must be supplied.");
            }

            // All writes share this connection and transaction. If any command throws, the
            // transaction is disposed without Commit, and the child, guardian and contact changes
            // are rolled back together.
            using (var connection = _database.OpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                var child = profile.Child;
                // A single timestamp is used, so a new child's CreatedOn and UpdatedOn are
                // identical.
                var now = DateTime.Now;

                if (child.ChildId == 0)
                {
                    // last_insert_rowid() runs on the same connection right after the insert, so
                    // ExecuteScalar returns the new child's id from this one command.
                    const string insertChild = @"
INSERT INTO Children (FullName, DateOfBirth, Allergies, ClassroomGroup, IsActive, CreatedOn, UpdatedOn)
VALUES (@FullName, @DateOfBirth, @Allergies, @ClassroomGroup, @IsActive, @CreatedOn, @UpdatedOn);
SELECT last_insert_rowid();";
                    using (var command = new SQLiteCommand(insertChild, connection, transaction))
                    {
                        command.Parameters.AddWithValue("@FullName", child.FullName);
                        command.Parameters.AddWithValue("@DateOfBirth", DatabaseService.ToIsoDate(child.DateOfBirth));
                        command.Parameters.AddWithValue("@Allergies", child.Allergies ?? string.Empty);
                        command.Parameters.AddWithValue("@ClassroomGroup", child.ClassroomGroup ?? string.Empty);
                        command.Parameters.AddWithValue("@IsActive", child.IsActive ? 1 : 0);
                        command.Parameters.AddWithValue("@CreatedOn", DatabaseService.ToIsoDateTime(now));
                        command.Parameters.AddWithValue("@UpdatedOn", DatabaseService.ToIsoDateTime(now));
                        child.ChildId = Convert.ToInt32(command.ExecuteScalar());
                    }
                }
                else
                {
                    // CreatedOn is not touched here, so it keeps the value set on insert.
                    const string updateChild = @"
UPDATE Children
SET FullName = @FullName,
    DateOfBirth = @DateOfBirth,
    Allergies = @Allergies,
    ClassroomGroup = @ClassroomGroup,
    IsActive = @IsActive,
    UpdatedOn = @UpdatedOn
WHERE ChildId = @ChildId;";
                    using (var command = new SQLiteCommand(updateChild, connection, transaction))
                    {
                        command.Parameters.AddWithValue("@FullName", child.FullName);
                        command.Parameters.AddWithValue("@DateOfBirth", DatabaseService.ToIsoDate(child.DateOfBirth));
                        command.Parameters.AddWithValue("@Allergies", child.Allergies ?? string.Empty);
                        command.Parameters.AddWithValue("@ClassroomGroup", child.ClassroomGroup ?? string.Empty);
                        command.Parameters.AddWithValue("@IsActive", child.IsActive ? 1 : 0);
                        command.Parameters.AddWithValue("@UpdatedOn", DatabaseService.ToIsoDateTime(now));
                        command.Parameters.AddWithValue("@ChildId", child.ChildId);
                        command.ExecuteNonQuery();
                    }
                }

                // This call must come after the child insert, because it needs the new ChildId.
                UpsertGuardian(connection, transaction, child.ChildId, profile.Guardian);
                UpsertEmergencyContact(connection, transaction, child.ChildId, profile.EmergencyContact);

                transaction.Commit();
            }

            // The log entry is written after Commit and outside the transaction, so a failure
            // while logging does not undo the saved child.
            _database.LogActivity("Child", profile.Child.ChildId, "Child saved: " + profile.Child.FullName);
        }

        /// <summary>
        /// A null guardian is replaced by an empty record, so a guardian row with empty strings is
        /// still written. The helper counts the child's existing guardian rows: with none, it
        /// inserts one; otherwise, it updates every guardian row of that child with the same
        /// values.
        /// </summary>
        private static void UpsertGuardian(SQLiteConnection connection, SQLiteTransaction transaction, int childId, GuardianRecord guardian)
        {
            guardian = guardian ?? new DayCareRecordingPelviTor.Models.GuardianRecord();
            var existsSql = "SELECT COUNT(1) FROM GuardianInfo WHERE ChildId = @ChildId;";
            // The using declaration disposes this counting command at the end of the method.
            using var update = new SQLiteCommand(existsSql, connection, transaction);
            update.Parameters.Add(new SQLiteParameter("@ChildId", childId));
            var exists = Convert.ToInt32(update.ExecuteScalar()) > 0;

            const string updateSql = @"
UPDATE GuardianInfo
SET GuardianName = @GuardianName,
    PhonePrimary = @PhonePrimary,
    PhoneAlternate = @PhoneAlternate,
    Address = @Address,
    Relationship = @Relationship
WHERE ChildId = @ChildId;";

            const string insertSql = @"
INSERT INTO GuardianInfo (ChildId, GuardianName, PhonePrimary, PhoneAlternate, Address, Relationship)
VALUES (@ChildId, @GuardianName, @PhonePrimary, @PhoneAlternate, @Address, @Relationship);";

            // One parameter set serves both statements: @ChildId is the WHERE key for the update
            // and a column value for the insert. Null fields are stored as empty strings.
            using (var command = new SQLiteCommand(exists ? updateSql : insertSql, connection, transaction))
            {
                command.Parameters.AddWithValue("@ChildId", childId);
                command.Parameters.AddWithValue("@GuardianName", guardian.GuardianName ?? string.Empty);
                command.Parameters.AddWithValue("@PhonePrimary", guardian.PhonePrimary ?? string.Empty);
                command.Parameters.AddWithValue("@PhoneAlternate", guardian.PhoneAlternate ?? string.Empty);
                command.Parameters.AddWithValue("@Address", guardian.Address ?? string.Empty);
                command.Parameters.AddWithValue("@Relationship", guardian.Relationship ?? string.Empty);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Follows the same pattern as UpsertGuardian for the emergency contact. A null contact
        /// becomes an empty one, the count decides between insert and update, and the update
        /// applies to every contact row with this ChildId.
        /// </summary>
        private static void UpsertEmergencyContact(SQLiteConnection connection, SQLiteTransaction transaction, int childId, EmergencyContactRecord contact)
        {
            contact = contact ?? new DayCareRecordingPelviTor.Models.EmergencyContactRecord();
            const string existsSql = "SELECT COUNT(1) FROM EmergencyContacts WHERE ChildId = @ChildId;";
            using var update = new SQLiteCommand(existsSql, connection, transaction);
            update.Parameters.Add(new SQLiteParameter("@ChildId", childId));
            var exists = Convert.ToInt32(update.ExecuteScalar()) > 0;

            const string updateSql = @"
UPDATE EmergencyContacts
SET ContactName = @ContactName,
    Phone = @Phone,
    Relationship = @Relationship
WHERE ChildId = @ChildId;";

            const string insertSql = @"
INSERT INTO EmergencyContacts (ChildId, ContactName, Phone, Relationship)
VALUES (@ChildId, @ContactName, @Phone, @Relationship);";

            // This command runs on the caller's transaction, so it is rolled back together with
            // the child if Commit is never reached.
            using (var command = new SQLiteCommand(exists ? updateSql : insertSql, connection, transaction))
            {
                command.Parameters.AddWithValue("@ChildId", childId);
                command.Parameters.AddWithValue("@ContactName", contact.ContactName ?? string.Empty);
                command.Parameters.AddWithValue("@Phone", contact.Phone ?? string.Empty);
                command.Parameters.AddWithValue("@Relationship", contact.Relationship ?? string.Empty);
                command.ExecuteNonQuery();
            }
        }
    }
}
