/*
 * A bead entity with its region, catalog number and analyte settings. All of its stored properties
 * are scalars, so SerializeHelper writes each one as element text.
 */
using System;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.Beads
{
    public class Bead : ISerializableEntity
    {
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }

        /// <summary>
        /// The bead's region number.
        /// </summary>
        public int Region { get; set; }

        public string CatalogNumber { get; set; }

        public string AnalyteName1 { get; set; }

        public bool IsAnalyte2Enabled { get; set; }

        /// <summary>
        /// Leaves UniqueId at the fresh GUID from its initializer, so each call makes a bead that
        /// is distinct from any stored one, even one with the same name.
        /// </summary>
        public static Bead Create(string name, int region, string analyteName1, bool isAnalyte2Enabled, string catalogNumber)
        {
            return new Bead
            {
                Name = name,
                Region = region,
                AnalyteName1 = analyteName1,
                IsAnalyte2Enabled = isAnalyte2Enabled,
                CatalogNumber = catalogNumber,
            };
        }
    }
}
