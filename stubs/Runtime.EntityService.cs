// Stand-in for the VALRELIO platform's entity service (VALRELIO.Runtime.EntityService): an in-memory entity store
// per data source, queried by equal conditions.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using VALRELIO.Runtime.EntityService.Query;

namespace VALRELIO.Runtime.EntityService
{
    public static class EntityServiceUtils
    {
        private static readonly ConcurrentDictionary<string, List<object>> _entities = new ConcurrentDictionary<string, List<object>>();

        /// <summary>
        /// The first entity of type T kept for the data source whose properties equal every condition, else null.
        /// </summary>
        public static T SelectEntity<T>(string dataSource, IEntityQuery query, object context) where T : class
        {
            EntityQuery entityQuery = (EntityQuery)query;
            return Entities(dataSource).OfType<T>().FirstOrDefault(
                entity => entityQuery.Conditions.All(c => Equals(typeof(T).GetProperty(c.PropertyName).GetValue(entity), c.Value)));
        }

        internal static void Keep(string dataSource, object entity)
        {
            List<object> entities = Entities(dataSource);
            if (!entities.Contains(entity))
            {
                entities.Add(entity);
            }
        }

        private static List<object> Entities(string dataSource)
        {
            return _entities.GetOrAdd(dataSource, key => new List<object>());
        }
    }
}
