using System;
using System.Linq;
using CALVERA.Config;
using CALVERA.Repo.Domain;
using CALVERA.Repo.Repositories;

namespace CALVERA.Repo
{
    /// <summary>
    /// Creates the repositories that the services use, for the database that CALVERAConfig selects.
    /// </summary>
    public static class RepositoryFactory
    {
        /// <summary>
        /// The version of the database layout; "1.0" is the old SQL Server Compact project layout,
        /// with the header XML in HeaderData.
        /// </summary>
        public static string DBVersionString { get; set; } = "2.0";

        /// <summary>
        /// The ...SqlServer or ...SqlCe class that implements TRepository, with its cache on when
        /// useCache is set.
        /// </summary>
        public static TRepository GetRepository<TRepository, TEntity>(bool useCache) where TEntity : ISerializableEntity
        {
            string suffix = CALVERAConfig.UseSqlServer ? "SqlServer" : "SqlCe";
            Type type = typeof(TRepository).Assembly.GetTypes()
                .Single(t => t.IsClass && typeof(TRepository).IsAssignableFrom(t) && t.Name.EndsWith(suffix));
            var repository = (GenericRepository<TEntity>)Activator.CreateInstance(type);
            repository.UseCache = useCache;
            return (TRepository)(object)repository;
        }
    }
}
