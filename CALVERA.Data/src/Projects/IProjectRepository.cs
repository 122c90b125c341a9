using System.Collections.Generic;
using CALVERA.Model.Projects;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.Projects
{
    /// <summary>
    /// This the contract for the Project repository.
    /// This inherits a basic set of IGenericRepository methods - List, Get, Save, and Delete.
    /// 
    /// This is extended with Project specific contracts made public below.
    /// </summary>
    public interface IProjectRepository : IGenericRepository<Project>
    {
        IList<ProjectHeader> GetAllProjectHeader();
        /// <summary>
        /// projectId lets an existing project be excluded from the check when renaming it.
        /// </summary>
        bool IsProjectNameExists(string projectName, string projectId = null);
    }
}
