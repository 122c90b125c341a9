using CALVERA.Model.Beads;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.Beads
{
    /// <summary>
    /// This the contract for the Bead repository.
    /// This inherits a basic set of IGenericRepository methods - List, Get, Save, and Delete.
    /// </summary>
    public interface IBeadRepository : IGenericRepository<Bead>
    {
    }
}
