/*
 * A template entity with only a name and a UniqueId that starts as a fresh GUID.
 */
using System;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.Templates
{
    public class ExperimentTemplate : ISerializableEntity
    {
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }
    }
}
