/*
 * Fills the SQL Server Compact database with a user, a unit, a template, an imported bead group
 * and a project, then runs the DataFromSQLCeToSqlServerHelper copy steps. Each record is then read
 * back from the SQL Server repositories under its source id. A final UpdateProjects step changes
 * the copied project's owner list.
 */
using System.Linq;
using CALVERA.Data.BeadGroups;
using CALVERA.Data.Beads;
using CALVERA.Data.Projects;
using CALVERA.Data.Templates;
using CALVERA.Data.Units;
using CALVERA.Data.Users;
using CALVERA.Model.BeadGroups;
using CALVERA.Model.Projects;
using CALVERA.Model.Templates;
using CALVERA.Model.Units;
using CALVERA.Model.Users;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class CopyToSqlServerTests : DatabaseTest
    {
        [Fact]
        public void EverythingIsCopiedAndProjectsGetTheOneOwner()
        {
            // This admin gets a fixed id, while the project below is owned by a second admin with
            // a generated id.
            User admin = SaveAdmin("76D69C3ADF1202B3");
            var unit = new Unit { Name = NewName() };
            UnitService.SaveUnit(unit);
            var template = new ExperimentTemplate { Name = NewName() };
            ExperimentTemplateService.SaveExperimentTemplate(template);
            string groupName = NewName();
            BeadGroupService.ImportBeads(WriteBeadFile(groupName));
            Project project = NewProject(SaveAdmin(null));
            // The project is written only to the Compact repository, so finding it in SQL Server
            // later proves that CopyProjects moved it.
            new ProjectRepositorySqlCe().Persist(project);

            // Users are copied before projects, which name owners, and beads before the bead
            // groups that hold them.
            DataFromSQLCeToSqlServerHelper.CopyUsers();
            DataFromSQLCeToSqlServerHelper.CopyUnits();
            DataFromSQLCeToSqlServerHelper.CopyExperimentTemplates();
            DataFromSQLCeToSqlServerHelper.CopyBeads();
            DataFromSQLCeToSqlServerHelper.CopyBeadGroups();
            DataFromSQLCeToSqlServerHelper.CopyProjects();

            Assert.Equal(admin.LoginName, new UserRepositorySqlServer().GetById(admin.UniqueId, true).LoginName);
            Assert.Equal(unit.Name, new UnitRepositorySqlServer().GetById(unit.UniqueId, true).Name);
            Assert.Equal(template.Name, new ExperimentTemplateRepositorySqlServer().GetById(template.UniqueId, true).Name);
            BeadGroup group = new BeadGroupRepositorySqlServer().List().Single(g => g.Name == groupName);
            Assert.Equal(new[] { "IL-6", "IL-8" }, group.BeadList.Select(b => b.AnalyteName1));
            // Both beads from WriteBeadFile share the name B plus the group name. They must arrive
            // as two separate beads.
            Assert.Equal(2, new BeadRepositorySqlServer().List().Count(b => b.Name == "B" + groupName));

            DataFromSQLCeToSqlServerHelper.UpdateProjects();
            Project copied = new ProjectRepositorySqlServer().GetById(project.UniqueId, true);
            Assert.Equal(project.Name, copied.Name);
            // After UpdateProjects, the copy's only owner is the fixed-id admin instance itself,
            // not the generated-id admin the project was saved with.
            Assert.Same(admin, Assert.Single(copied.OwnerList));
        }
    }
}
