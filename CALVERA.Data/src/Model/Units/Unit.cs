/*
 * A unit entity: a name plus a UniqueId that defaults to a new GUID string.
 */
using System;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.Units
{
    public class Unit : ISerializableEntity
    {
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }
    }
}
