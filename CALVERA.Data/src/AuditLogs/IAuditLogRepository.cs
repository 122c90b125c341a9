using CALVERA.Model.AuditLogs;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.AuditLogs
{
    /// <summary>
    /// This the contract for the audit log repository.
    /// This inherits a basic set of IGenericRepository methods - List, Get, Save, and Delete.
    /// </summary>
    public interface IAuditLogRepository : IGenericRepository<AuditLogEntry>
    {
    }
}
