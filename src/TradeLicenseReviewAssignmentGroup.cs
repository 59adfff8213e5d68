/*
 * Reads assignment groups: either one group found by its ID text, or all groups sorted by ID.
 * LoadByID expects AssignmentGroup to be set first, then fills the key and dates from the row
 * through Read. The collection also uses Read, on new objects.
 */
using System;
using System.Collections;
using Microsoft.Data.Sqlite;
using Welririx.Core;

namespace Welririx.CDR.TradeLicense
{
    public interface ITradeLicenseReviewAssignmentGroup
    {
        int AssignmentGroupKey { get; }
        /// <summary>The group's ID text.</summary>
        string AssignmentGroup { get; set; }
        DateTime EffectiveDate { get; }
        DateTime ExpireDate { get; }
        Result Load();
        Result LoadByID();
    }

    public interface ITradeLicenseReviewAssignmentGroupCollection : IEnumerable
    {
        Result Load();
    }

    public class TradeLicenseReviewAssignmentGroup : ITradeLicenseReviewAssignmentGroup
    {
        internal const string SELECT = "SELECT AssignmentGroupKey, AssignmentGroup, EffectiveDate, ExpireDate FROM TradeLicenseReviewAssignmentGroup";

        public int AssignmentGroupKey { get; private set; }
        public string AssignmentGroup { get; set; }
        /// <summary>DateTime.MinValue when unset, as ExpireDate.</summary>
        public DateTime EffectiveDate { get; private set; }
        public DateTime ExpireDate { get; private set; }

        /// <summary>Loads the group by its ID, as LoadByID.</summary>
        public Result Load()
        {
            return LoadByID();
        }

        public Result LoadByID()
        {
            // Looks the group up by its ID text, not by AssignmentGroupKey, so the key is known
            // only after this load.
            return Database.Query(SELECT + " WHERE AssignmentGroup = @p0", r => Read(r), AssignmentGroup);
        }

        internal TradeLicenseReviewAssignmentGroup Read(SqliteDataReader r)
        {
            AssignmentGroupKey = r.GetInt32(0);
            AssignmentGroup = r.GetString(1);
            // The NULL test comes before the read, so a group with neither date set reads back
            // with MinValue in both dates.
            EffectiveDate = r.IsDBNull(2) ? DateTime.MinValue : r.GetDateTime(2);
            ExpireDate = r.IsDBNull(3) ? DateTime.MinValue : r.GetDateTime(3);
            return this;
        }
    }

    /// <summary>
    /// All assignment groups.
    /// </summary>
    public class TradeLicenseReviewAssignmentGroupCollection : ComponentCollection<ITradeLicenseReviewAssignmentGroup>, ITradeLicenseReviewAssignmentGroupCollection
    {
        public Result Load()
        {
            // There is no date condition, so every group is returned, whether or not it is in
            // force.
            return Load(TradeLicenseReviewAssignmentGroup.SELECT + " ORDER BY AssignmentGroup", r => new TradeLicenseReviewAssignmentGroup().Read(r));
        }
    }
}
