using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.TradeLicense
{
    /// <summary>
    /// Gets the assigned reviewers of a review type from another review type of the licence type. Called
    /// with (licence type key, review type key, [group ID], DuplicateType), it lists the review types of the
    /// licence type; the one picked is the source, whose assignments of the licence type (of the group
    /// only, when one is given) are copied to the review type, each keeping its group, reviewer and area.
    /// </summary>
    public class GetAssignedReviewersApplet : VisualApplet
    {
        /// <summary>REPLACE first deletes the review type's own assignments; ALL and CONCATENTATE add to them.</summary>
        public enum DuplicateType { ALL, REPLACE, CONCATENTATE, CANCEL }

        private const string m_REVIEWTYPES = "ReviewTypes";
        private const string m_REVIEWTYPE_GRID_ID = "gdReviewTypes";

        protected override string PageUrl => PagePath + "/GetAssignedReviewers.aspx";

        private int LicenseTypeKey => Converter.CastToInt(Arguments[0]);
        private int ReviewTypeKey => Converter.CastToInt(Arguments[1]);
        private string AssignmentGroup => Arguments.Length > 3 ? Converter.CastToString(Arguments[2]) : "";
        private DuplicateType CloneType => (DuplicateType)Arguments[Arguments.Length - 1];

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            if (result.IsSuccess)
            {
                IReviewTypeCollection reviewTypes = (IReviewTypeCollection)this.NewComponent("Welririx.CDR.TradeLicense.ReviewTypeCollection", this.CurrentUser);
                reviewTypes.LicenseType = LicenseTypeKey;
                result = reviewTypes.Load();
                CompList.Add(reviewTypes, m_REVIEWTYPES);
            }
            return result;
        }

        public Result OnOK()
        {
            Result result = Result.Success;
            try
            {
                GridState grid = GetControlValue(m_REVIEWTYPE_GRID_ID) as GridState;
                if (grid == null || grid.SelectedKey == null)
                {
                    this.OpenMessageBox("Choose the review type to get the assigned reviewers from.");
                    return result;
                }

                // The source is loaded before the review type's own rows are deleted, so picking the
                // review type itself with REPLACE keeps its rows.
                ITradeLicenseReviewAssignmentCollection source = LoadAssignments(Converter.CastToInt(grid.SelectedKey));
                if (CloneType == DuplicateType.REPLACE)
                {
                    foreach (ITradeLicenseReviewAssignment assignment in LoadAssignments(ReviewTypeKey))
                    {
                        if (InGroup(assignment))
                        {
                            assignment.DeleteReviewAssignment();
                        }
                    }
                }
                foreach (ITradeLicenseReviewAssignment assignment in source)
                {
                    if (InGroup(assignment))
                    {
                        ITradeLicenseReviewAssignment copy = (ITradeLicenseReviewAssignment)this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignment", this.CurrentUser);
                        copy.TradeLicenseType.LicenseTypeKey = LicenseTypeKey;
                        copy.ReviewType.ReviewTypeKey = ReviewTypeKey;
                        copy.AssignmentGroup.AssignmentGroup = assignment.AssignmentGroup.AssignmentGroup;
                        copy.Reviewer.EmployeeID = assignment.Reviewer.EmployeeID;
                        copy.AssignmentArea = assignment.AssignmentArea;
                        copy.AddReviewAssignment();
                    }
                }
                result = CloseView();
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }

        public Result OnCancel()
        {
            return CloseView();
        }

        private ITradeLicenseReviewAssignmentCollection LoadAssignments(int nReviewTypeKey)
        {
            ITradeLicenseReviewAssignmentCollection assignments = (ITradeLicenseReviewAssignmentCollection)this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignmentCollection", this.CurrentUser);
            assignments.TradeLicenseType = LicenseTypeKey;
            assignments.ReviewType = nReviewTypeKey;
            assignments.Load();
            return assignments;
        }

        private bool InGroup(ITradeLicenseReviewAssignment assignment)
        {
            return AssignmentGroup.Length == 0 || assignment.AssignmentGroup.AssignmentGroup == AssignmentGroup;
        }
    }
}
