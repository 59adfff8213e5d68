/*
 * Loads the review types linked to one licence type through the LicenseTypeReviewType table,
 * sorted by code. Each row becomes a new ReviewType through Read, whose column indexes follow the
 * selected order: key, code, description.
 */
using System.Collections;
using Microsoft.Data.Sqlite;
using Welririx.Core;

namespace Welririx.CDR.TradeLicense
{
    public interface IReviewType
    {
        int ReviewTypeKey { get; set; }
        string Code { get; }
        string Description { get; }
    }

    public interface IReviewTypeCollection : IEnumerable
    {
        int LicenseType { get; set; }
        Result Load();
    }

    public class ReviewType : IReviewType
    {
        public int ReviewTypeKey { get; set; }
        public string Code { get; private set; }
        public string Description { get; private set; }

        internal static ReviewType Read(SqliteDataReader r)
        {
            return new ReviewType { ReviewTypeKey = r.GetInt32(0), Code = r.GetString(1), Description = r.GetString(2) };
        }
    }

    /// <summary>
    /// The review types of a licence type; a review type may stand under several licence types.
    /// </summary>
    public class ReviewTypeCollection : ComponentCollection<IReviewType>, IReviewTypeCollection
    {
        public int LicenseType { get; set; }

        public Result Load()
        {
            // The join goes through the link table. A review type linked to two licence types is
            // returned for each of them, and a licence type with no links loads an empty
            // collection.
            return Load("SELECT r.ReviewTypeKey, r.Code, r.Description FROM ReviewType r " +
                "JOIN LicenseTypeReviewType l ON l.ReviewTypeKey = r.ReviewTypeKey WHERE l.LicenseTypeKey = @p0 ORDER BY r.Code",
                ReviewType.Read, LicenseType);
        }
    }
}
