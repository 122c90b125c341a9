/*
 * A named set of beads. UniqueId starts as a fresh GUID string, and Create leaves it that way.
 */
using System;
using System.Collections.Generic;
using CALVERA.Model.Beads;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.BeadGroups
{
    public class BeadGroup : ISerializableEntity
    {
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// SerializeHelper writes this list as each bead's type name and UniqueId only, so reading
        /// it back needs a getEntity delegate that finds the beads.
        /// </summary>
        public List<Bead> BeadList { get; set; } = new List<Bead>();

        /// <summary>
        /// Adds without any duplicate check.
        /// </summary>
        public void AddBead(Bead bead)
        {
            BeadList.Add(bead);
        }

        public static BeadGroup Create(string name, string description)
        {
            return new BeadGroup { Name = name, Description = description };
        }
    }
}
