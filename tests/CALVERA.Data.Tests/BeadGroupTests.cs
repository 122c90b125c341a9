/*
 * Drives bead-group import, lookup, listing, export and delete through BeadGroupService. The input
 * files come from WriteBeadFile: each holds one group with two beads of the same name, catalog
 * numbers C-1 and C-2, and analytes IL-6 and IL-8. Each test imports under a fresh GUID name, so
 * it doesn't clash with groups other tests left in the shared database. Exported files are read
 * back with LINQ to XML and checked by element and attribute.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CALVERA.Data.BeadGroups;
using CALVERA.Data.Beads;
using CALVERA.Model.BeadGroups;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class BeadGroupTests : DatabaseTest
    {
        [Fact]
        public void ImportedGroupIsFoundExportedAndDeleted()
        {
            string name = NewName();
            BeadGroupService.ImportBeads(WriteBeadFile(name));

            BeadGroup group = BeadGroupService.GetBeadGroupByName(name);
            // The group's beads keep the file's order, IL-6 and then IL-8.
            Assert.Equal(new[] { "IL-6", "IL-8" }, group.BeadList.Select(b => b.AnalyteName1));
            Assert.Contains(group, BeadGroupService.ListBeadGroups());
            // Read back from the database, the group's beads are found again by their ids.
            BeadGroup stored = BeadGroupService.GetBeadGroupById(group.UniqueId);
            // The lookup by id returns a new instance rather than the one found by name, yet its
            // bead list compares equal.
            Assert.NotSame(group, stored);
            Assert.Equal(group.BeadList, stored.BeadList);
            // ListAllBeadGroup yields exactly one group, named All Beads, holding every bead that
            // BeadService lists; the imported groups are not in it.
            BeadGroup allBeads = Assert.Single(BeadGroupService.ListAllBeadGroup());
            Assert.Equal("All Beads", allBeads.Name);
            Assert.Equal(BeadService.ListAllBead(), allBeads.BeadList);

            string fileName = Path.Combine(Folder, NewName() + ".xml");
            BeadGroupService.ExportAllBeadGroup(fileName);
            // Only the presence of a BeadGroup element carrying this test's name is checked,
            // because the export also holds other tests' groups.
            Assert.Contains(XDocument.Load(fileName).Root.Elements("BeadGroup"), e => (string)e.Attribute("Name") == name);

            BeadGroupService.ReloadBeadGroup(group);
            BeadGroupService.DeleteBeadGroup(group);
            // After delete, the lookups by name and by id both return null rather than throwing.
            Assert.Null(BeadGroupService.GetBeadGroupByName(name));
            Assert.Null(BeadGroupService.GetBeadGroupById(group.UniqueId));
        }

        [Fact]
        public void ImportingAgainReusesTheBeadsAndTheGroup()
        {
            string name = NewName();
            string fileName = WriteBeadFile(name);
            BeadGroupService.ImportBeads(fileName);
            int beads = BeadService.ListAllBead().Count;
            int groups = BeadGroupService.ListBeadGroups().Count;

            // The same file is imported a second time. Bead and group counts taken after the first
            // import must stay the same.
            BeadGroupService.ImportBeads(fileName);
            Assert.Equal(beads, BeadService.ListAllBead().Count);
            Assert.Equal(groups, BeadGroupService.ListBeadGroups().Count);
            BeadGroup group = BeadGroupService.GetBeadGroupByName(name);
            // The reused group now lists four entries that reduce to two distinct beads, so the
            // second import appended the same two beads again.
            Assert.Equal(4, group.BeadList.Count);
            Assert.Equal(2, group.BeadList.Distinct().Count());
        }

        [Fact]
        public void ExportWritesTheGroupOnlyForTheListedInstance()
        {
            string name = NewName();
            BeadGroupService.ImportBeads(WriteBeadFile(name));
            BeadGroup listed = BeadGroupService.GetBeadGroupByName(name);
            string listedFile = Path.Combine(Folder, NewName() + ".xml");
            string copyFile = Path.Combine(Folder, NewName() + ".xml");

            BeadGroupService.ExportBeadGroup(listed, listedFile);
            // The second export is given the instance read by id, which is a different object from
            // the listed one. The test expects that file to hold an empty root.
            BeadGroupService.ExportBeadGroup(BeadGroupService.GetBeadGroupById(listed.UniqueId), copyFile);

            XElement exported = Assert.Single(XDocument.Load(listedFile).Root.Elements("BeadGroup"));
            // Beads are exported in file order, so catalog numbers read C-1 and then C-2.
            Assert.Equal(new[] { "C-1", "C-2" }, exported.Descendants("Bead").Select(b => (string)b.Attribute("CatalogNumber")));
            Assert.Empty(XDocument.Load(copyFile).Root.Elements());
        }

        [Fact]
        public void FailedExportsAndImportsReachTheCaller()
        {
            string name = NewName();
            BeadGroupService.ImportBeads(WriteBeadFile(name));
            // The folder named by a fresh GUID doesn't exist, so both exports must let
            // DirectoryNotFoundException reach the caller.
            string unwritable = Path.Combine(Folder, NewName(), "groups.xml");
            Assert.Throws<DirectoryNotFoundException>(() => BeadGroupService.ExportBeadGroup(BeadGroupService.GetBeadGroupByName(name), unwritable));
            Assert.Throws<DirectoryNotFoundException>(() => BeadGroupService.ExportAllBeadGroup(unwritable));

            string fileName = Path.Combine(Folder, NewName() + ".xml");
            // In WriteBeadFile's text, 'False' appears only as the Analyte2 value. Replacing it
            // with 'No' leaves a value that can't be read as a boolean, and the import must throw
            // FormatException.
            File.WriteAllText(fileName, File.ReadAllText(WriteBeadFile(NewName())).Replace("'False'", "'No'"));
            Assert.Throws<FormatException>(() => BeadGroupService.ImportBeads(fileName));
        }
    }
}
