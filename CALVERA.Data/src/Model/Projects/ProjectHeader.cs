/*
 * Header fields of a project. Create copies a Project's values into a plain ProjectHeader.
 */
using System;
using System.Collections.Generic;
using CALVERA.Model.Projects.Enums;
using CALVERA.Model.Users;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.Projects
{
    /// <summary>
    /// The fields of a project that are listed without loading the whole project.
    /// </summary>
    public class ProjectHeader : ISerializableEntity
    {
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }

        public string Comment { get; set; }

        public string Operator { get; set; }

        public string Conditions { get; set; }

        public string Responsible { get; set; }

        public string Institute { get; set; }

        public DateTime LastSaveDate { get; set; }

        public string LastSaveBy { get; set; }

        public bool IsSigned { get; set; }

        public bool IsLocked { get; set; }

        public EAccessState AccessState { get; set; }

        public EProcessState ProcessState { get; set; }

        public EPlateDirection PlateDirection { get; set; }

        public int PlateCount { get; set; }

        public string InstrumentType { get; set; }

        public string InstrumentSN { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Owners default to an empty list. When SerializeHelper writes this class, it stores each
        /// owner only as a type name and UniqueId reference.
        /// </summary>
        public List<User> Owners { get; set; } = new List<User>();

        /// <summary>
        /// A header holding the project's header fields.
        /// </summary>
        public static ProjectHeader Create(Project project)
        {
            var header = new ProjectHeader();
            // Loops over ProjectHeader's properties, not Project's, so Project-only fields such as
            // LastPrintDate are left out. UniqueId is copied, so the header and the project share
            // one id.
            foreach (var property in typeof(ProjectHeader).GetProperties())
            {
                // Values are copied as they are, so header.Owners is the same List object as
                // project.Owners, and a change to one shows in the other.
                property.SetValue(header, property.GetValue(project));
            }
            return header;
        }
    }
}
