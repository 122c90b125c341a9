using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using CALVERA.Config;
using CALVERA.Repo.Domain;

namespace CALVERA.Repo.Repositories
{
    /// <summary>
    /// What every repository shares: the cache of listed entities, and the database steps that each
    /// SQL Server or SQL Server Compact repository fills in.
    /// </summary>
    public abstract class GenericRepository<T> : IGenericRepository<T> where T : ISerializableEntity
    {
        #region Private Members

        /// <summary>
        /// The entities that List first read; null until then.
        /// </summary>
        private IList<T> _cache;

        #endregion

        /// <summary>
        /// Set by RepositoryFactory. A cached repository hands back the same instances on every List;
        /// without the cache every List reads the database.
        /// </summary>
        internal bool UseCache { get; set; }

        #region Public Methods

        public IList<T> List()
        {
            if (!UseCache)
            {
                return BDReadAllFromDB();
            }
            if (_cache == null)
            {
                _cache = BDReadAllFromDB();
            }
            return new List<T>(_cache);
        }

        public T GetById(string id, bool ignoreCache)
        {
            IList<T> entities = ignoreCache ? BDReadAllFromDB() : List();
            return entities.SingleOrDefault(e => e.UniqueId == id);
        }

        public void Persist(T entity)
        {
            DBSaveOrUpdateFromDB(entity);
            if (_cache != null)
            {
                RemoveFromCache(entity.UniqueId);
                _cache.Add(entity);
            }
        }

        public void Delete(T entity)
        {
            DBDeleteByIdFromDB(entity.UniqueId);
            if (_cache != null)
            {
                RemoveFromCache(entity.UniqueId);
            }
        }

        #endregion

        #region Database Steps

        protected abstract IList<T> BDReadAllFromDB();

        protected abstract void DBSaveOrUpdateFromDB(T entity);

        protected abstract void DBDeleteByIdFromDB(string uniqueId);

        protected abstract bool DBEntityExists(T entity);

        #endregion

        /// <summary>
        /// GZip, then Base64 so that the result fits a text column; unchanged when
        /// CALVERAConfig.UseDbCompression is off.
        /// </summary>
        protected static string CompressXml(string xml)
        {
            if (!CALVERAConfig.UseDbCompression)
            {
                return xml;
            }
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(xml);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        protected static string DecompressXml(string data)
        {
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(data)), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private void RemoveFromCache(string uniqueId)
        {
            _cache = _cache.Where(e => e.UniqueId != uniqueId).ToList();
        }
    }
}
