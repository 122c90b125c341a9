using CALVERA.Model.Templates;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.Templates
{
    /// <summary>
    /// This the contract for the experiment template repository.
    /// This inherits a basic set of IGenericRepository methods - List, Get, Save, and Delete.
    /// </summary>
    public interface IExperimentTemplateRepository : IGenericRepository<ExperimentTemplate>
    {
    }
}
