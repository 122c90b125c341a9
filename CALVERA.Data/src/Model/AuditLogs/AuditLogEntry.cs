/*
 * Holds one audit record: who, when and what. Unlike the other entities, its UniqueId has no
 * default, so the constructor argument is its only source.
 */
using System;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.AuditLogs
{
    public class AuditLogEntry : ISerializableEntity
    {
        public AuditLogEntry(string uniqueId, string userName, DateTime logDate, string message)
        {
            UniqueId = uniqueId;
            UserName = userName;
            LogDate = logDate;
            Message = message;
        }

        public string UniqueId { get; set; }

        public string UserName { get; set; }

        public DateTime LogDate { get; set; }

        public string Message { get; set; }
    }
}
