/*
 * Records which reviewer covers which area for a licence type, review type and assignment group,
 * with load, insert, update, delete and a clash check on the TradeLicenseReviewAssignment table.
 * The group is handled by its ID text: SELECT joins the group table to read that text, and both
 * writes turn the text back into the group key inside their SQL. Values supplies @p0 to @p5 to
 * both writes in one fixed order. Read fills only the keys of the linked licence type, review type
 * and reviewer, not their other fields.
 */
using System.Collections;
using Microsoft.Data.Sqlite;
using Welririx.Core;
using Welririx.Resources;

namespace Welririx.CDR.TradeLicense
{
    public interface ITradeLicenseReviewAssignment
    {
        int AssignmentKey { get; set; }
        ILicenseType TradeLicenseType { get; }
        IReviewType ReviewType { get; }
        ITradeLicenseReviewAssignmentGroup AssignmentGroup { get; }
        Employee Reviewer { get; }
        string AssignmentArea { get; set; }
        Result LoadByKey();
        Result AddReviewAssignment();
        Result UpdateReviewAssignment();
        Result DeleteReviewAssignment();
        Result CheckAssignmentArea(int reviewType, int assignmentKey, string group, string area, ref bool found);
    }

    public interface ITradeLicenseReviewAssignmentCollection : IEnumerable
    {
        int ReviewType { get; set; }
        /// <summary>The group's key.</summary>
        int AssignmentGroup { get; set; }
        int TradeLicenseType { get; set; }
        int Count { get; }
        Result Load();
        Result Clear();
    }

    /// <summary>
    /// A reviewer assigned to an area, for a licence type, review type and assignment group. The group
    /// is saved by its ID (AssignmentGroup.AssignmentGroup).
    /// </summary>
    public class TradeLicenseReviewAssignment : ITradeLicenseReviewAssignment
    {
        /// <summary>
        /// Column 3 is the group's ID text from the joined table, not the stored key, and Read
        /// relies on this column order.
        /// </summary>
        internal const string SELECT = "SELECT a.AssignmentKey, a.LicenseTypeKey, a.ReviewTypeKey, g.AssignmentGroup, a.ReviewerID, a.AssignmentArea " +
            "FROM TradeLicenseReviewAssignment a JOIN TradeLicenseReviewAssignmentGroup g ON g.AssignmentGroupKey = a.AssignmentGroupKey";

        public int AssignmentKey { get; set; }
        public ILicenseType TradeLicenseType { get; } = new LicenseType();
        public IReviewType ReviewType { get; } = new ReviewType();
        public ITradeLicenseReviewAssignmentGroup AssignmentGroup { get; } = new TradeLicenseReviewAssignmentGroup();
        public Employee Reviewer { get; } = new Employee();
        public string AssignmentArea { get; set; }

        public Result LoadByKey()
        {
            return Database.Query(SELECT + " WHERE a.AssignmentKey = @p0", r => Read(r), AssignmentKey);
        }

        public Result AddReviewAssignment()
        {
            // The INSERT ... SELECT turns the group ID in @p2 into its key. When no group has that
            // ID, no row is inserted, the callback never runs, and AssignmentKey keeps its old
            // value. The insert does not use @p5 from Values.
            return Database.Query("INSERT INTO TradeLicenseReviewAssignment (LicenseTypeKey, ReviewTypeKey, AssignmentGroupKey, ReviewerID, AssignmentArea) " +
                "SELECT @p0, @p1, AssignmentGroupKey, @p3, @p4 FROM TradeLicenseReviewAssignmentGroup WHERE AssignmentGroup = @p2 RETURNING AssignmentKey",
                r => AssignmentKey = r.GetInt32(0), Values());
        }

        public Result UpdateReviewAssignment()
        {
            // The subquery turns the group ID in @p2 into a key, and @p5 selects the row. The
            // RETURNING row is read by an empty callback.
            return Database.Query("UPDATE TradeLicenseReviewAssignment SET LicenseTypeKey = @p0, ReviewTypeKey = @p1, " +
                "AssignmentGroupKey = (SELECT AssignmentGroupKey FROM TradeLicenseReviewAssignmentGroup WHERE AssignmentGroup = @p2), " +
                "ReviewerID = @p3, AssignmentArea = @p4 WHERE AssignmentKey = @p5 RETURNING AssignmentKey", r => { }, Values());
        }

        public Result DeleteReviewAssignment()
        {
            return Database.Query("DELETE FROM TradeLicenseReviewAssignment WHERE AssignmentKey = @p0 RETURNING AssignmentKey", r => { }, AssignmentKey);
        }

        /// <summary>
        /// Found when another assignment than assignmentKey has that review type, group ID and area.
        /// </summary>
        public Result CheckAssignmentArea(int reviewType, int assignmentKey, string group, string area, ref bool found)
        {
            // The assignment itself is excluded by a.AssignmentKey <> @p1, so saving a row with
            // its own area unchanged is not a clash. Licence type is not part of the match: the
            // same area under the same review type and group ID counts even for another licence
            // type.
            Result result = Database.Query(SELECT + " WHERE a.ReviewTypeKey = @p0 AND a.AssignmentKey <> @p1 AND g.AssignmentGroup = @p2 AND a.AssignmentArea = @p3",
                r => { }, reviewType, assignmentKey, group, area);
            // Always returns Success. found is true unless the query's result reports no data
            // found.
            found = !result.IsNoDataFound;
            return Result.Success;
        }

        private object[] Values()
        {
            // This order fixes the parameter numbers. For example, licence key 1, review key 1,
            // the group ID, reviewer E100 and area North become @p0 to @p4, and the assignment key
            // becomes @p5.
            return new object[] { TradeLicenseType.LicenseTypeKey, ReviewType.ReviewTypeKey, AssignmentGroup.AssignmentGroup, Reviewer.EmployeeID, AssignmentArea, AssignmentKey };
        }

        internal TradeLicenseReviewAssignment Read(SqliteDataReader r)
        {
            AssignmentKey = r.GetInt32(0);
            TradeLicenseType.LicenseTypeKey = r.GetInt32(1);
            ReviewType.ReviewTypeKey = r.GetInt32(2);
            AssignmentGroup.AssignmentGroup = r.GetString(3);
            Reviewer.EmployeeID = r.GetString(4);
            AssignmentArea = r.GetString(5);
            return this;
        }
    }

    /// <summary>
    /// The assignments of a review type, group key and licence type; each filters when not 0.
    /// </summary>
    public class TradeLicenseReviewAssignmentCollection : ComponentCollection<ITradeLicenseReviewAssignment>, ITradeLicenseReviewAssignmentCollection
    {
        public int ReviewType { get; set; }
        public int AssignmentGroup { get; set; }
        public int TradeLicenseType { get; set; }

        public Result Load()
        {
            // A zero filter makes its condition true, so ReviewType 1 with the other two filters
            // at 0 loads every assignment of review type 1. AssignmentGroup is matched against the
            // stored group key, unlike the ID text each loaded assignment carries.
            return Load(TradeLicenseReviewAssignment.SELECT + " WHERE (@p0 = 0 OR a.ReviewTypeKey = @p0) AND (@p1 = 0 OR a.AssignmentGroupKey = @p1) " +
                "AND (@p2 = 0 OR a.LicenseTypeKey = @p2) ORDER BY a.AssignmentKey", r => new TradeLicenseReviewAssignment().Read(r), ReviewType, AssignmentGroup, TradeLicenseType);
        }

        public Result Clear()
        {
            // Empties only the loaded items; the table is not touched.
            m_Items.Clear();
            return Result.Success;
        }
    }
}
