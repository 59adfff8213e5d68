/*
 * Loads the child categories of one parent category, sorted by name, and builds each from the two
 * selected columns, key then name. Read is the row factory passed to the collection's Load, and a
 * category cannot be changed once it is built.
 */
using System.Collections;
using Microsoft.Data.Sqlite;
using Welririx.Core;

namespace Welririx.CDR.TradeLicense
{
    public interface ILicenseTypeCategory
    {
        int LicenseTypeCategoryKey { get; }
        string CategoryName { get; }
    }

    public interface ILicenseTypeCategoryCollection : IEnumerable
    {
        int ParentCategory { get; set; }
        Result Load();
    }

    public class LicenseTypeCategory : ILicenseTypeCategory
    {
        public int LicenseTypeCategoryKey { get; private set; }
        public string CategoryName { get; private set; }

        internal static LicenseTypeCategory Read(SqliteDataReader r)
        {
            return new LicenseTypeCategory { LicenseTypeCategoryKey = r.GetInt32(0), CategoryName = r.GetString(1) };
        }
    }

    /// <summary>
    /// The subcategories of ParentCategory.
    /// </summary>
    public class LicenseTypeCategoryCollection : ComponentCollection<ILicenseTypeCategory>, ILicenseTypeCategoryCollection
    {
        public int ParentCategory { get; set; }

        public Result Load()
        {
            // ParentCategory is bound as @p0. The query selects the key before the name because
            // Read takes them by those indexes.
            return Load("SELECT LicenseTypeCategoryKey, CategoryName FROM LicenseTypeCategory WHERE ParentCategory = @p0 ORDER BY CategoryName",
                LicenseTypeCategory.Read, ParentCategory);
        }
    }
}
