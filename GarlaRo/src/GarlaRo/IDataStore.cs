using System.Collections.Generic;
using System.Linq;

namespace GarlaRo
{
    /// <summary>
    /// Interface defining a data store (e.g. calc cache) that provides tag-based access to stored data.
    /// </summary>
    public interface IDataStore
    {
        /// <summary>
        /// Add an object to the data store, potentially replacing an existing value.
        /// </summary>
        /// <param name="storeArea">(optional) identify storage partition - so same key can be used in multiple areas.</param>
        /// <param name="key">Identifier for the stored object.</param>
        /// <param name="data">object we wish to store.</param>
        /// <returns>success of storage operation - true if successful.</returns>
        bool AddData(object storeArea, string key, object data);

        /// <summary>
        /// Determine if data exists in the store.
        /// </summary>
        /// <param name="storeArea">(optional) identify storage partition - so same key can be used in multiple areas.</param>
        /// <param name="key">Identifier for the stored object.</param>
        /// <returns>true if the store contains data stored under the key supplied, else false.</returns>
        bool HasData(object storeArea, string key);

        /// <summary>
        /// Remove data from the store, if already there.
        /// </summary>
        /// <param name="storeArea">(optional) identify storage partition - so same key can be used in multiple areas.</param>
        /// <param name="key">Identifier for the stored object.</param>
        /// <returns>success of removal, false if unsuccessful - including due to data tagged with key not being in the cache.</returns>
        bool RemoveData(object storeArea, string key);

        /// <summary>
        /// Remove all stored data from the specified data area.
        /// </summary>
        /// <param name="storeArea">(optional) identify storage partition - so same key can be used in multiple areas.</param>
        /// <returns>success of removal, false if unsuccessful - including due to data tagged with key not being in the cache.</returns>
        bool ClearAllData(object storeArea);

        /// <summary>
        /// Retrieve data from stor, if it exists.
        /// </summary>
        /// <param name="storeArea">(optional) identify storage partition - so same key can be used in multiple areas.</param>
        /// <param name="key">Identifier for the stored object.</param>
        /// <returns>stored object if found, else throws exception</returns>
        /// @exception KeyNotFoundException if key does not exist in the cache
        object GetData(object storeArea, string key);

        /// <summary>
        /// Retrieve all stored key-value pairs for a data store area.
        /// </summary>
        /// <param name="storeArea">(optional) identify storage partition - so same key can be used in multiple areas.</param>
        /// <returns>a dictionary of key-value pairs</returns>
        Dictionary<string, object> GetAllData(object storeArea);
    }
}
