using System;
using System.Collections.Generic;
using CALVERA.Model.Users;

namespace CALVERA.Model.Projects
{
    /// <summary>
    /// A project: its header fields, kept in ProjectHeader, and what only the whole project holds.
    /// </summary>
    public class Project : ProjectHeader
    {
        public DateTime? LastPrintDate { get; set; }

        public IList<User> OwnerList
        {
            get { return Owners.AsReadOnly(); }
        }

        public List<User> WritableOwnerList
        {
            get { return Owners; }
        }

        public void AddOwner(User user)
        {
            Owners.Add(user);
        }
    }
}
