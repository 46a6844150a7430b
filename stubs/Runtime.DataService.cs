// Stand-in for the VALRELIO platform's GSQL database layer (VALRELIO.Runtime.DataService). Translating GSQL to a
// database would outgrow all its callers, so a data source here only keeps the statements committed on it: a
// statement needs an open database and a transaction, Commit adds the transaction's statements to the data source's
// executed list, RollBack drops them. GSqlRowWriter writes the rows of the products' stand-in GSQL scripts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VALRELIO.Runtime.DataService
{
    public static class GSqlDataAccessFactory
    {
        private static readonly ConcurrentDictionary<string, List<string>> _executed = new ConcurrentDictionary<string, List<string>>();

        public static GSqlDataAccess GetDataAccess(string name)
        {
            return new GSqlDataAccess(GetExecuted(name));
        }

        /// <summary>
        /// The statements committed on the data source of that name, in order.
        /// </summary>
        public static List<string> GetExecuted(string name)
        {
            return _executed.GetOrAdd(name, key => new List<string>());
        }
    }

    public class GSqlDataAccess : IDisposable
    {
        private readonly List<string> _executed;
        private bool _isOpen;
        private List<string> _transaction;

        internal GSqlDataAccess(List<string> executed)
        {
            _executed = executed;
        }

        public void OpenDatabase()
        {
            _isOpen = true;
        }

        public void BeginTrans()
        {
            if (!_isOpen)
                throw new InvalidOperationException("The database is not open.");

            _transaction = new List<string>();
        }

        public void ExecuteNonQuery(string gsql)
        {
            if (_transaction == null)
                throw new InvalidOperationException("No transaction has begun.");
            if (string.IsNullOrWhiteSpace(gsql))
                throw new ArgumentException("The GSQL statement is empty.", "gsql");

            _transaction.Add(gsql);
        }

        public void Commit()
        {
            if (_transaction == null)
                throw new InvalidOperationException("No transaction has begun.");

            _executed.AddRange(_transaction);
            _transaction = null;
        }

        public void RollBack()
        {
            _transaction = null;
        }

        public void Dispose()
        {
            _transaction = null;
            _isOpen = false;
        }
    }

    /// <summary>
    /// Writes table rows as GSQL. A publish script replaces each row by its key, the first column, with an id one past
    /// the table's max; an init script clears the id range of its tables and numbers the rows from minID, failing past maxID.
    /// </summary>
    internal class GSqlRowWriter
    {
        private readonly bool _isInit;
        private readonly int _maxID;
        private int _nextID;

        public StringBuilder Builder { get; } = new StringBuilder();

        public GSqlRowWriter()
        {
        }

        public GSqlRowWriter(int minID, int maxID, params string[] tables)
        {
            _isInit = true;
            _nextID = minID;
            _maxID = maxID;
            foreach (string table in tables)
            {
                Builder.AppendLine(string.Format("DELETE FROM {0} WHERE F_ID >= {1} AND F_ID <= {2};", table, minID, maxID));
            }
        }

        public void Delete(string table, string column, object value)
        {
            Builder.AppendLine(string.Format("DELETE FROM {0} WHERE {1} = {2};", table, column, Literal(value)));
        }

        public void Insert(string table, string columns, params object[] values)
        {
            string allValues = string.Join(", ", values.Select(Literal));
            if (!_isInit)
            {
                Delete(table, columns.Split(',')[0], values[0]);
                Builder.AppendLine(string.Format("INSERT INTO {0}(F_ID, {1}) SELECT ISNULL(MAX(F_ID), 0) + 1, {2} FROM {0};", table, columns, allValues));
                return;
            }

            if (_nextID > _maxID)
                throw new OverflowException(string.Format("The ids of {0} overflow the range ending at {1}.", table, _maxID));

            Builder.AppendLine(string.Format("INSERT INTO {0}(F_ID, {1}) VALUES ({2}, {3});", table, columns, _nextID++, allValues));
        }

        private static string Literal(object value)
        {
            if (value == null)
                return "NULL";

            string text = value as string;
            return text == null ? value.ToString() : "N'" + text.Replace("'", "''") + "'";
        }
    }
}
