/*
 * Exposes units as static methods over one repository, created in the static constructor, and
 * enforces unique unit names on save.
 */
using CALVERA.Errors;
using CALVERA.Model.Units;
using CALVERA.Repo;
using System.Collections.Generic;
using System.Linq;
namespace CALVERA.Data.Units
{
    public static class UnitService
    {
        private static IUnitRepository _repository;
        static UnitService()
        {
            _repository = RepositoryFactory.GetRepository<IUnitRepository, Unit>(true);
        }

        public static IList<Unit> ListAllUnit()
        {
            return _repository.List();
        }

        public static Unit GetUnitById(string id)
        {
            return _repository.GetById(id, true);
        }


        public static void SaveUnit(Unit unit)
        {
            // Unlike the template check, this name comparison is case-sensitive, so "mg" and "MG"
            // may coexist. Only another unit, one with a different UniqueId, can trigger
            // UnitsAlreadyExists.
            if (_repository.List().SingleOrDefault(f => f.UniqueId != unit.UniqueId && f.Name == unit.Name) != null)
            {
                throw new LocalizableException(ELocalizableError.UnitsAlreadyExists);
            }

            _repository.Persist(unit);
        }


        /// <summary>
        /// Fetches the stored unit by id and saves it back. A missing unit, or any exception, ends
        /// the call with no effect visible to the caller.
        /// </summary>
        public static void ReloadUnit(Unit unit)
        {
            try
            {
                var actualUnit = GetUnitById(unit.UniqueId);
                if (actualUnit == null)
                {
                    return;
                }

                SaveUnit(actualUnit);
            }
            catch
            {
            }
        }

        public static void DeleteUnit(Unit unit)
        {
            _repository.Delete(unit);
        }
    }
}
