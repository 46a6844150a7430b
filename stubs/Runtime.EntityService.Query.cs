// Stand-in for the VALRELIO platform's entity queries (VALRELIO.Runtime.EntityService.Query).
using System;
using System.Collections.Generic;

using VALRELIO.Runtime.EntityService.Conditions;

namespace VALRELIO.Runtime.EntityService.Query
{
    public interface IEntityQuery
    {
        void AddCondition(Condition condition);
    }

    public static class QueryFactory
    {
        public static IEntityQuery Create(Type entityType, string dataSource)
        {
            return new EntityQuery();
        }
    }

    internal class EntityQuery : IEntityQuery
    {
        public List<Condition> Conditions { get; } = new List<Condition>();

        public void AddCondition(Condition condition)
        {
            Conditions.Add(condition);
        }
    }
}
