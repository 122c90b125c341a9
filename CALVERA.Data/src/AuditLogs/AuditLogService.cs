/*
 * Static entry point that lists and saves audit log entries through one IAuditLogRepository,
 * fetched from RepositoryFactory when the class is first used and shared by both methods.
 */
using System.Collections.Generic;
using CALVERA.Model.AuditLogs;
using CALVERA.Repo;

namespace CALVERA.Data.AuditLogs
{
    public static class AuditLogService
    {
        #region Private Members

        private static IAuditLogRepository _repository;

        #endregion

        #region Public Methods

        static AuditLogService()
        {
            _repository = RepositoryFactory.GetRepository<IAuditLogRepository, AuditLogEntry>(false);
        }

        public static IList<AuditLogEntry> ListAllAuditLogEntry()
        {
            return _repository.List();
        }

        /// <param name="entry"></param>
        public static void SaveAuditLogEntry(AuditLogEntry entry)
        {
            _repository.Persist(entry);
        }

        #endregion
    }
}
