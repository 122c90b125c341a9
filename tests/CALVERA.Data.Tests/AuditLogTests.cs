/*
 * Checks audit-log storage through AuditLogService and through the SQL Server Compact and SQL
 * Server repositories directly. DatabaseTest's static constructor has already pointed the
 * configuration at fresh database files, and both tests share them with the rest of the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVERA.Data.AuditLogs;
using CALVERA.Model.AuditLogs;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class AuditLogTests : DatabaseTest
    {
        [Fact]
        public void SavedEntryIsListedFirst()
        {
            var entry = new AuditLogEntry(NewName(), "admin", DateTime.Now, "Saved a project");
            AuditLogService.SaveAuditLogEntry(entry);

            // The entry just saved is expected at index 0, because its LogDate of DateTime.Now is
            // newer than every earlier entry.
            AuditLogEntry listed = AuditLogService.ListAllAuditLogEntry()[0];
            Assert.Equal(new object[] { entry.UniqueId, "admin", entry.LogDate, "Saved a project" },
                new object[] { listed.UniqueId, listed.UserName, listed.LogDate, listed.Message });
        }

        [Fact]
        public void OnlyTheNewest500AreListedNewestFirst()
        {
            foreach (IAuditLogRepository repository in new IAuditLogRepository[] { new AuditLogRepositorySqlCe(), new AuditLogRepositorySqlServer() })
            {
                var oldest = new DateTime(2000, 1, 1);
                // This saves 501 entries one minute apart, starting at oldest, which is one more
                // than the 500 listed. Entry 0, at oldest, must therefore drop out.
                for (int i = 0; i < 501; i++)
                {
                    repository.Persist(new AuditLogEntry(NewName(), "admin", oldest.AddMinutes(i), "Entry " + i));
                }

                IList<AuditLogEntry> listed = repository.List();
                Assert.Equal(500, listed.Count);
                // Comparing the list with its own descending sort checks the order without knowing
                // which other entries the shared database holds.
                Assert.Equal(listed.OrderByDescending(e => e.LogDate), listed);
                Assert.DoesNotContain(listed, e => e.LogDate == oldest);
            }
        }
    }
}
