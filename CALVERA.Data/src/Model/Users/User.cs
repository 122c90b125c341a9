/*
 * A user login record. IsAdmin marks an administrator, and UniqueId defaults to a new GUID string.
 */
using System;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.Users
{
    public class User : ISerializableEntity
    {
        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public string LoginName { get; set; }

        public string Password { get; set; }

        public bool IsAdmin { get; set; }
    }
}
