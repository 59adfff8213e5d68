// Stand-in of the application's framework core (Welririx.Core, Welririx.Core.Business): only the
// members that the applets call, for running them from the console host.
using System;
using System.Collections.Generic;

namespace Welririx.Core
{
    /// <summary>
    /// The outcome of a call: success, success with no data found, or a failure with a message.
    /// </summary>
    public class Result
    {
        private const int m_NO_DATA_FOUND = 100;

        public Result(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public static Result Success => new Result(0, "");
        public static Result NoDataFound => new Result(m_NO_DATA_FOUND, "No data found.");
        public static Result Failure(string message) => new Result(-1, message);

        public int Code { get; }
        public string Message { get; }
        public bool IsSuccess => Code >= 0;
        public bool IsNoDataFound => Code == m_NO_DATA_FOUND;
    }

    public static class Converter
    {
        /// <summary>An empty value, or one that is not a number, is 0.</summary>
        public static int CastToInt(object value)
        {
            return int.TryParse(Convert.ToString(value), out int n) ? n : 0;
        }

        public static string CastToString(object value)
        {
            return Convert.ToString(value) ?? "";
        }
    }

    /// <summary>Sign-in stand-in: the user holds the access keys granted at start.</summary>
    public class User
    {
        private readonly HashSet<int> m_AccessKeys;

        public User(IEnumerable<int> accessKeys)
        {
            m_AccessKeys = new HashSet<int>(accessKeys);
        }

        public bool HasAccess(int key) => m_AccessKeys.Contains(key);
    }

    public static class ServerApplication
    {
        /// <summary>The database that the components and the employee popup use; set at start.</summary>
        public static string ConnectionString { get; set; }

        /// <summary>Creates a class by its full name from the loaded assemblies.</summary>
        public static object NewComponent(string typeName, object context, User user)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(typeName);
                if (type != null)
                {
                    return Activator.CreateInstance(type);
                }
            }
            throw new TypeLoadException("No component " + typeName);
        }
    }
}

namespace Welririx.Core.Business
{
    /// <summary>The components an applet keeps, by ID; grids are bound to them.</summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();

        public object GetByID(string id) => m_Components.GetValueOrDefault(id);

        public void Add(object component, string id) => m_Components[id] = component;

        internal void Clear() => m_Components.Clear();

        internal IEnumerable<string> IDs => m_Components.Keys;
    }
}
