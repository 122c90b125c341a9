/*
 * Runs project persistence against both the SQL Server Compact and SQL Server repositories, and
 * against a four-column Projects table under database version 1.0. The static
 * CALVERAConfig.UseDbCompression and RepositoryFactory.DBVersionString settings and the Compact
 * connection string are shared by every later test. Tests that change them restore them in finally
 * blocks. Owners come back as the same User instances saved through UserService, which the Same
 * assertions depend on.
 */
using System;
using CALVERA.Config;
using CALVERA.Data.Projects;
using CALVERA.Model.Projects;
using CALVERA.Model.Projects.Enums;
using CALVERA.Model.Users;
using CALVERA.Repo;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class ProjectTests : DatabaseTest
    {
        /// <summary>
        /// The class creates both repositories once, and each test loops over them. A failing
        /// assertion on the first repository ends the test before the second is checked.
        /// </summary>
        private static readonly IProjectRepository[] Repositories = { new ProjectRepositorySqlCe(), new ProjectRepositorySqlServer() };

        [Fact]
        public void ProjectIsInsertedUpdatedListedAndDeleted()
        {
            User owner = SaveAdmin(null);
            // Compression stays on for the whole loop and is switched off in finally, so a failure
            // can't leave it on for later tests.
            CALVERAConfig.UseDbCompression = true;
            try
            {
                foreach (IProjectRepository repository in Repositories)
                {
                    Project project = NewProject(owner);
                    repository.Persist(project);
                    project.Notes = "changed";
                    project.LastPrintDate = new DateTime(2026, 2, 3);
                    // Persisting the same UniqueId again must update the row, not add one; the
                    // Single header lookup below depends on this.
                    repository.Persist(project);

                    Project stored = repository.GetById(project.UniqueId, true);
                    Assert.Equal(new object[] { "changed", project.LastPrintDate, EProcessState.InProgress, project.CreationDate },
                        new object[] { stored.Notes, stored.LastPrintDate, stored.ProcessState, stored.CreationDate });
                    // The owner must be the very instance SaveAdmin saved, not just an equal one.
                    Assert.Same(owner, Assert.Single(stored.OwnerList));
                    Assert.Contains(repository.List(), p => p.UniqueId == project.UniqueId);
                    // Exactly one header must exist for this id. It must carry NewProject's
                    // values: Vertical direction, 2 plates, signed.
                    ProjectHeader header = Assert.Single(repository.GetAllProjectHeader(), h => h.UniqueId == project.UniqueId);
                    Assert.Equal(new object[] { project.Name, "changed", EPlateDirection.Vertical, 2, project.CreationDate, true },
                        new object[] { header.Name, header.Notes, header.PlateDirection, header.PlateCount, header.CreationDate, header.IsSigned });
                    Assert.Same(owner, Assert.Single(header.Owners));

                    repository.Delete(project);
                    // Once deleted, GetById returns null rather than throwing.
                    Assert.Null(repository.GetById(project.UniqueId, true));
                }
            }
            finally
            {
                CALVERAConfig.UseDbCompression = false;
            }
        }

        [Fact]
        public void NameCheckLeavesOutTheProjectsOwnId()
        {
            User owner = SaveAdmin(null);
            foreach (IProjectRepository repository in Repositories)
            {
                Project project = NewProject(owner);
                repository.Persist(project);

                Assert.True(repository.IsProjectNameExists(project.Name));
                // Passing the project's own id leaves it out of the check, so a project can keep
                // its own name. Any other id, such as a fresh GUID, still finds the name taken.
                Assert.False(repository.IsProjectNameExists(project.Name, project.UniqueId));
                Assert.True(repository.IsProjectNameExists(project.Name, NewName()));
                Assert.False(repository.IsProjectNameExists(NewName()));
            }
        }

        [Fact]
        public void ProjectWithNoNameFailsAndIsNotStored()
        {
            User owner = SaveAdmin(null);
            foreach (IProjectRepository repository in Repositories)
            {
                Project project = NewProject(owner);
                project.Name = null;
                // ThrowsAny accepts whatever exception type each repository throws, since the two
                // need not match.
                Assert.ThrowsAny<Exception>(() => repository.Persist(project));

                // The failed save must leave no row under the project's id.
                Assert.Null(repository.GetById(project.UniqueId, true));
            }
        }

        [Fact]
        public void Version10LayoutKeepsTheHeaderAsXml()
        {
            // Saving the owner reads the users into UserService's cache, which resolves them below.
            User owner = SaveAdmin(null);
            string connectionString = CALVERAConfig.SqlCeConnectionString;
            // A separate new Compact file is created, with Projects rebuilt as ID, Data,
            // Compressed and HeaderData. The only project in it is this test's, which lets Single
            // below succeed.
            CALVERAConfig.SqlCeConnectionString = CreateDatabase(NewName() + ".sdf",
                "DROP TABLE Projects; CREATE TABLE Projects (ID nvarchar(100) NOT NULL PRIMARY KEY, Data ntext, Compressed bit, HeaderData ntext);");
            // The repository runs with version string 1.0. The finally block sets it back to 2.0
            // and restores compression and the original connection string.
            RepositoryFactory.DBVersionString = "1.0";
            CALVERAConfig.UseDbCompression = true;
            try
            {
                var repository = new ProjectRepositorySqlCe();
                Project project = NewProject(owner);
                repository.Persist(project);
                // Renaming and saving again checks that the header is rewritten: the header must
                // show the new name, not the first.
                project.Name = NewName();
                repository.Persist(project);

                ProjectHeader header = Assert.Single(repository.GetAllProjectHeader());
                Assert.Equal(new object[] { project.Name, project.CreationDate, EProcessState.InProgress },
                    new object[] { header.Name, header.CreationDate, header.ProcessState });
                Assert.Same(owner, Assert.Single(header.Owners));
                Assert.Equal(project.Name, repository.GetById(project.UniqueId, true).Name);
            }
            finally
            {
                CALVERAConfig.UseDbCompression = false;
                RepositoryFactory.DBVersionString = "2.0";
                CALVERAConfig.SqlCeConnectionString = connectionString;
            }
        }
    }
}
