using CALVERA.Model.Units;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.Units
{
    /// <summary>
    /// This the contract for the Unit repository.
    /// This inherits a basic set of IGenericRepository methods - List, Get, Save, and Delete.
    /// </summary>
    public interface IUnitRepository : IGenericRepository<Unit>
    {
    }
}
