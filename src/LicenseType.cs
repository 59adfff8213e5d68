/*
 * Reads licence types from the LicenseType table, either one row by key into an existing object or
 * all types of one category, sorted by name, into a collection. Both paths share the SELECT text
 * and Read, so Read's column indexes follow that column order: key, name, description.
 */
using System.Collections;
using Microsoft.Data.Sqlite;
using Welririx.Core;

namespace Welririx.CDR.TradeLicense
{
    public interface ILicenseType
    {
        int LicenseTypeKey { get; set; }
        string LicenseType { get; }
        string Description { get; }
        Result LoadByKey();
    }

    public interface ILicenseTypeCollection : IEnumerable
    {
        int LicenseTypeCategory { get; set; }
        Result Load();
    }

    public class LicenseType : ILicenseType
    {
        internal const string SELECT = "SELECT LicenseTypeKey, LicenseType, Description FROM LicenseType";
        private string m_LicenseType;

        public int LicenseTypeKey { get; set; }
        /// <summary>
        /// Implemented explicitly because C# does not allow a member to have the same name as its
        /// enclosing class. The value can only be reached through ILicenseType.
        /// </summary>
        string ILicenseType.LicenseType => m_LicenseType;
        public string Description { get; private set; }

        public Result LoadByKey()
        {
            return Database.Query(SELECT + " WHERE LicenseTypeKey = @p0", r => Read(r), LicenseTypeKey);
        }

        internal LicenseType Read(SqliteDataReader r)
        {
            LicenseTypeKey = r.GetInt32(0);
            m_LicenseType = r.GetString(1);
            Description = r.GetString(2);
            return this;
        }
    }

    /// <summary>
    /// The licence types of a category.
    /// </summary>
    public class LicenseTypeCollection : ComponentCollection<ILicenseType>, ILicenseTypeCollection
    {
        public int LicenseTypeCategory { get; set; }

        public Result Load()
        {
            return Load(LicenseType.SELECT + " WHERE LicenseTypeCategory = @p0 ORDER BY LicenseType",
                r => new LicenseType().Read(r), LicenseTypeCategory);
        }
    }
}
