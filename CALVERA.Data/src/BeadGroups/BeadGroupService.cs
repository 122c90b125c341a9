/*
 * Static front end for bead groups: it lists, finds, saves and deletes groups, and moves them to
 * and from XML files, all through one repository fetched from RepositoryFactory on first use.
 * Saving enforces unique group names, which the name lookup and the import rely on. Export writes
 * each group with its beads' name, catalog number, analyte name and Analyte2 flag. Import reads
 * that same layout back, reusing groups and beads that match by name and creating the rest through
 * BeadService.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using CALVERA.Model.BeadGroups;
using CALVERA.Errors;
using CALVERA.Repo;
using System.Collections;
using CALVERA.Data.Beads;
using CALVERA.Model.Beads;

namespace CALVERA.Data.BeadGroups
{
    public static class BeadGroupService
    {
        #region Private Member

        private static IBeadGroupRepository _beadGroupRepository;

        #endregion 

        #region Public Methods

        static BeadGroupService()
        {
            _beadGroupRepository = RepositoryFactory.GetRepository<IBeadGroupRepository, BeadGroup>(true);
        }

        public static IList<BeadGroup> ListAllBeadGroup()
        {
            // A synthetic group holding every bead from BeadService. It is built fresh on each
            // call and never persisted, and the returned list always holds exactly this one group.
            BeadGroup beadGroup = BeadGroup.Create("All Beads", "");

            var beads = BeadService.ListAllBead();
            foreach(var bead in beads)
            {
                beadGroup.AddBead(bead);
            }

            var beadGroups = new List<BeadGroup>();
            beadGroups.Add(beadGroup);

            return beadGroups;
        }

        public static IList<BeadGroup> ListBeadGroups()
        {
            return _beadGroupRepository.List();
        }

        /// <param name="id"></param>
        public static BeadGroup GetBeadGroupById(string id)
        {
            return _beadGroupRepository.GetById(id, true);
        }

        /// <param name="name"></param>
        public static BeadGroup GetBeadGroupByName(string name)
        {
            // Returns null when no group has the name, and throws InvalidOperationException if
            // more than one does.
            return _beadGroupRepository.List().SingleOrDefault(f => f.Name == name);
        }

        /// <param name="beadGroup"></param>
        public static void SaveBeadGroup(BeadGroup beadGroup)
        {
            // Only a different group with the same name blocks the save, so a group can be saved
            // again under its own name. Example: renaming group A to "Panel" while group B is
            // already named "Panel" throws NameExisted.
            if (_beadGroupRepository.List().SingleOrDefault(f => f.UniqueId != beadGroup.UniqueId && f.Name == beadGroup.Name) != null)
            {
                throw new LocalizableException(ELocalizableError.NameExisted);
            }
            _beadGroupRepository.Persist(beadGroup);
        }

        /// <param name="beadGroup"></param>
        public static void ReloadBeadGroup(BeadGroup beadGroup)
        {
            try
            {
                // Re-reads the stored copy by id and persists it again. A missing group returns
                // quietly, and any exception, including a name conflict, is swallowed.
                BeadGroup b = GetBeadGroupById(beadGroup.UniqueId);

                if (b == null)
                    return;

                SaveBeadGroup(b);
            }
            catch { }
        }

        /// <param name="beadGroup"></param>
        public static void DeleteBeadGroup(BeadGroup beadGroup)
        {
            _beadGroupRepository.Delete(beadGroup);
        }

        /// <param name="beadGroup"></param>
        /// <param name="fileName"></param>
        public static void ExportBeadGroup(BeadGroup beadGroup, string fileName)
        {
            try
            {
                // Builds a BeadGroups root with one BeadGroup element for each listed group where
                // bg == beadGroup holds. Each carries Name and Description attributes and a Beads
                // element with one Bead element per bead. XAttribute rejects a null value, so any
                // null field throws before the file is saved.
                XElement e = new XElement("BeadGroups",
                        from bg in ListBeadGroups()
                        where bg == beadGroup
                        select
                           new XElement("BeadGroup",
                               new XAttribute("Name", bg.Name),
                               new XAttribute("Description", bg.Description),
                               new XElement("Beads",
                                    from b in bg.BeadList
                                    select new XElement("Bead",
                                        new XAttribute("Name", b.Name),
                                        new XAttribute("CatalogNumber", b.CatalogNumber),
                                        new XAttribute("AnalyteName1", b.AnalyteName1),
                                        new XAttribute("Analyte2", b.IsAnalyte2Enabled))
                                    )
                                )
                 );
                e.Save(fileName);
            }
            catch { throw; }
        }

        /// <param name="fileName"></param>
        public static void ExportAllBeadGroup(string fileName)
        {
            try
            {
                // Same layout as ExportBeadGroup, but with every stored group. With none stored,
                // the file holds only an empty BeadGroups root.
                XElement e = new XElement("BeadGroups",
                        from bg in ListBeadGroups()
                        select
                           new XElement("BeadGroup",
                               new XAttribute("Name", bg.Name),
                               new XAttribute("Description", bg.Description),
                               new XElement("Beads",
                                    from b in bg.BeadList
                                    select new XElement("Bead",
                                        new XAttribute("Name", b.Name),
                                        new XAttribute("CatalogNumber", b.CatalogNumber),
                                        new XAttribute("AnalyteName1", b.AnalyteName1),
                                        new XAttribute("Analyte2", b.IsAnalyte2Enabled))
                                    )
                                )
                 );
                e.Save(fileName);
            }
            catch { throw; }
        }

        /// <param name="fileName"></param>
        public static void ImportBeads(string fileName)
        {
            try
            {
                XDocument doc = XDocument.Load(fileName);
                // Each group element must carry Name and Description; a missing attribute throws
                // to the caller and ends the whole import, leaving groups already saved in place.
                var beadGroups = from bg in doc.Descendants("BeadGroups").Descendants("BeadGroup")
                                 select new
                                 {
                                     BeadGroupName = bg.Attribute("Name").Value,
                                     BeadGroupDescription = bg.Attribute("Description").Value,
                                     Children = bg.Descendants("Beads")
                                 };
                foreach (var entry in beadGroups)
                {
                    // A group already stored under the imported name is extended with the file's
                    // beads. The file's description is used only when a new group is created.
                    BeadGroup bg = GetBeadGroupByName(entry.BeadGroupName);
                    if (bg == null)
                    {
                        bg = BeadGroup.Create(entry.BeadGroupName, entry.BeadGroupDescription);
                    }

                    // Children holds the group's Beads elements, and Elements() yields the direct
                    // children of each, which are the Bead entries.
                    var beads = entry.Children.Elements();
                    foreach(var b in beads)
                    {
                        // Beads are matched on name plus first analyte name. The catalog number
                        // and the Analyte2 flag are read only when a new bead must be created, and
                        // that bead is saved before the group references it.
                        Bead bead = BeadService.GetBeadByNameAndAnalyte(b.Attribute("Name").Value, b.Attribute("AnalyteName1").Value);
                        if (bead == null)
                        {
                            bead = Bead.Create(b.Attribute("Name").Value, 0, b.Attribute("AnalyteName1").Value, Convert.ToBoolean(b.Attribute("Analyte2").Value), b.Attribute("CatalogNumber").Value);
                            BeadService.SaveBead(bead);
                        }
                        bg.AddBead(bead);
                    }
                    SaveBeadGroup(bg);
                }
            }
            catch { throw; }
        }

        #endregion
    }
}
