/*
 * Static entry point for beads, backed by one IBeadRepository that RepositoryFactory hands out
 * when the class is first used. Every List call yields a new list, so callers may change the
 * returned list freely.
 */
using System.Collections.Generic;
using System.Linq;
using CALVERA.Model.Beads;
using CALVERA.Repo;

namespace CALVERA.Data.Beads
{
    public static class BeadService
    {
        private static IBeadRepository _repository;
        static BeadService()
        {
            _repository = RepositoryFactory.GetRepository<IBeadRepository, Bead>(true);
        }

        public static IList<Bead> ListAllBead()
        {
            return _repository.List();
        }

        public static Bead GetBeadByNameAndAnalyte(string name, string analyteName1)
        {
            // Compares name and first analyte with case-sensitive ==. SingleOrDefault returns null
            // when no bead matches and throws InvalidOperationException when two do.
            return _repository.List().SingleOrDefault(b => b.Name == name && b.AnalyteName1 == analyteName1);
        }

        public static void SaveBead(Bead bead)
        {
            _repository.Persist(bead);
        }
    }
}
