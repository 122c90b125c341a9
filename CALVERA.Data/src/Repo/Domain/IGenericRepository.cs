using System.Collections.Generic;

namespace CALVERA.Repo.Domain
{
    /// <summary>
    /// The basic contract of every repository - List, Get, Save, and Delete.
    /// </summary>
    public interface IGenericRepository<T>
    {
        IList<T> List();

        /// <summary>
        /// ignoreCache reads the entity from the database even when the repository holds a cache.
        /// </summary>
        T GetById(string id, bool ignoreCache);

        void Persist(T entity);

        void Delete(T entity);
    }
}
