// Replacement for the auth system's registration service (VALRELIO.Auth.Service): the auth server at each URL is
// kept in process, holding the functions registered on it by code; the scripts are GSQL over its function table.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

using VALRELIO.Auth.Entity;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Auth.Service
{
    public class RegAuthItemServiceProxy
    {
        private const string FunctionTable = "T_AUTH_FUNCTION";
        private const string FunctionColumns = "F_CODE, F_NAME, F_DATA_ENTITY";

        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, FunctionInfo>> _servers =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, FunctionInfo>>();

        private readonly string _url;

        private RegAuthItemServiceProxy(string url)
        {
            _url = url;
        }

        public static RegAuthItemServiceProxy GetService(string url)
        {
            return new RegAuthItemServiceProxy(url);
        }

        public void RegAuthItem(FunctionInfo[] functionInfos)
        {
            IDictionary<string, FunctionInfo> server = GetFunctions(_url);
            foreach (FunctionInfo functionInfo in functionInfos)
            {
                server[functionInfo.Code] = functionInfo;
            }
        }

        /// <summary>
        /// The functions that the auth server at url holds, by code.
        /// </summary>
        public static IDictionary<string, FunctionInfo> GetFunctions(string url)
        {
            return _servers.GetOrAdd(url, key => new ConcurrentDictionary<string, FunctionInfo>());
        }

        /// <summary>
        /// GSQL that replaces each function's row, new ids one past the table's max.
        /// </summary>
        public static StringBuilder GetRegFunctionScript(FunctionInfo[] functionInfos)
        {
            return WriteFunctions(new GSqlRowWriter(), functionInfos);
        }

        /// <summary>
        /// GSQL that clears the id range and inserts each function with ids from minID; OverflowException past maxID.
        /// </summary>
        public static StringBuilder GetRegFunctionScript(FunctionInfo[] functionInfos, int minID, int maxID)
        {
            return WriteFunctions(new GSqlRowWriter(minID, maxID, FunctionTable), functionInfos);
        }

        public static string UnPublishAuthDataItem(FunctionInfo[] functionInfos)
        {
            GSqlRowWriter writer = new GSqlRowWriter();
            foreach (FunctionInfo functionInfo in functionInfos)
            {
                writer.Delete(FunctionTable, "F_CODE", functionInfo.Code);
            }

            return writer.Builder.ToString();
        }

        private static StringBuilder WriteFunctions(GSqlRowWriter writer, FunctionInfo[] functionInfos)
        {
            foreach (FunctionInfo functionInfo in functionInfos)
            {
                writer.Insert(FunctionTable, FunctionColumns, functionInfo.Code, functionInfo.Name, functionInfo.DataEntity);
            }

            return writer.Builder;
        }
    }
}
