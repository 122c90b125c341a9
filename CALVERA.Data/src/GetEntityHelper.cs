/*
 * Finds a bead by UniqueId in the full bead list; entityType is ignored.
 */
using CALVERA.Data.Beads;
using CALVERA.Model.Beads;
using CALVERA.Repo.Domain;
using System.Linq;
namespace CALVERA.Data
{
    public static class GetEntityHelper
    {
        static GetEntityHelper()
        {
        }
        public static ISerializableEntity GetBeadDelegate(string entityType, string uniqueId)
        {
            // Returns null when no bead matches, and throws if two beads share the id.
            return BeadService.ListAllBead().ToList().SingleOrDefault(b => b.UniqueId == uniqueId);
        }
    }
}
