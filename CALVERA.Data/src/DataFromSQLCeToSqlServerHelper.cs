/*
 * Copies stored entities from the SQL CE repositories into the SQL Server repositories, one entity
 * type per public method, and separately rewrites ownership on every project already in SQL
 * Server. Each copy method builds a fresh pair of repositories and, for every type except
 * projects, passes them to the generic CopyData loop, which lists the source, re-reads each entity
 * by id and persists it into the target. Projects have their own loop because that repository is
 * enumerated through GetAllProjectHeader rather than List. No order between the copy methods is
 * enforced here.
 */
using CALVERA.Data.BeadGroups;
using CALVERA.Data.Beads;
using CALVERA.Data.Projects;
using CALVERA.Data.Templates;
using CALVERA.Data.Units;
using CALVERA.Data.Users;
using CALVERA.Model.BeadGroups;
using CALVERA.Model.Beads;
using CALVERA.Model.Projects;
using CALVERA.Model.Templates;
using CALVERA.Model.Units;
using CALVERA.Model.Users;
using CALVERA.Repo.Domain;
using System.Linq;
namespace CALVERA.Data
{
    public static class DataFromSQLCeToSqlServerHelper
    {
        public static void CopyProjects()
        {
            IProjectRepository sqlServerProjectRepository = new ProjectRepositorySqlServer();
            IProjectRepository sqlCeProjectRepository = new ProjectRepositorySqlCe();
            // The header list is materialized with ToList before the loop starts. A header is used
            // only for its UniqueId, and the full project comes from GetById with the second
            // argument true, as CopyData also does.
            foreach (ProjectHeader projectHeader in sqlCeProjectRepository.GetAllProjectHeader().ToList())
            {
                Project project = sqlCeProjectRepository.GetById(projectHeader.UniqueId, true);
                sqlServerProjectRepository.Persist(project);
            }
        }
        public static void CopyExperimentTemplates()
        {
            IExperimentTemplateRepository sqlServerExperimentTemplateRepository = new ExperimentTemplateRepositorySqlServer();
            IExperimentTemplateRepository sqlCeExperimentTemplateRepository = new ExperimentTemplateRepositorySqlCe();
            CopyData(sqlCeExperimentTemplateRepository, sqlServerExperimentTemplateRepository);
        }
       /// <summary>
       /// Lists every entity in ceRepo, then re-reads each one by UniqueId before persisting it
       /// into sqlRepo, so the target receives what GetById returns rather than the list item. An
       /// empty source list does nothing.
       /// </summary>
       private static void CopyData<T>(IGenericRepository<T> ceRepo, IGenericRepository<T> sqlRepo) where T : ISerializableEntity
        {
            foreach (T entity in ceRepo.List().ToList())
            {
                T fullEntity = ceRepo.GetById(entity.UniqueId, true);
                sqlRepo.Persist(fullEntity);
            }
        }
        public static void CopyBeads()
        {
            IBeadRepository sqlServerBeadRepository = new BeadRepositorySqlServer();
            IBeadRepository sqlCeBeadRepository = new BeadRepositorySqlCe();
            CopyData(sqlCeBeadRepository, sqlServerBeadRepository);
        }
        public static void CopyBeadGroups()
        {
            IBeadGroupRepository sqlServerBeadGroupRepository = new BeadGroupRepositorySqlServer();
            IBeadGroupRepository sqlCeBeadGroupRepository = new BeadGroupRepositorySqlCe();
            CopyData(sqlCeBeadGroupRepository, sqlServerBeadGroupRepository);
        }
        public static void CopyUsers()
        {
            IUserRepository sqlServerUserRepository = new UserRepositorySqlServer();
            IUserRepository sqlCeUserRepository = new UserRepositorySqlCe();
            CopyData(sqlCeUserRepository, sqlServerUserRepository);
        }
        public static void CopyUnits()
        {
            IUnitRepository sqlServerUnitRepository = new UnitRepositorySqlServer();
            IUnitRepository sqlCeUnitRepository = new UnitRepositorySqlCe();
            CopyData(sqlCeUnitRepository, sqlServerUnitRepository);
        }
        /// <summary>
        /// Works only on the SQL Server store. For each project it replaces CreatedBy with a fixed
        /// text, empties the owner list and adds the user fetched by a fixed id, then persists the
        /// project. The user is looked up once, before the loop. Clear runs before AddOwner so that
        /// this user ends up as the only owner.
        /// </summary>
        public static void UpdateProjects()
        {
            IProjectRepository sqlServerProjectRepository = new ProjectRepositorySqlServer();
            var user = CALVERA.Data.Users.UserService.GetUserById("76D69C3ADF1202B3", true);
            foreach (ProjectHeader projectHeader in sqlServerProjectRepository.GetAllProjectHeader().ToList())
            {
                Project project = sqlServerProjectRepository.GetById(projectHeader.UniqueId, true);
                project.CreatedBy = "Dr. Alex Sample";
                project.WritableOwnerList.Clear();
                project.AddOwner(user);
                sqlServerProjectRepository.Persist(project);
            }
        }
    }
}
