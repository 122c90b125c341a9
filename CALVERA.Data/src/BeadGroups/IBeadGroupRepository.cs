using CALVERA.Model.BeadGroups;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.BeadGroups
{
    /// <summary>
    /// This the contract for the bead group repository.
    /// This inherits a basic set of IGenericRepository methods - List, Get, Save, and Delete.
    /// </summary>
    public interface IBeadGroupRepository : IGenericRepository<BeadGroup>
    {
    }
}
