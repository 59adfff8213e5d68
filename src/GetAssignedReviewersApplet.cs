using Welririx.UI.Web;

namespace Welririx.CDR.TradeLicense
{
    /// <summary>
    /// Gets the assigned reviewers of another review type of the licence type, for a review type.
    /// </summary>
    public class GetAssignedReviewersApplet : VisualApplet
    {
        public enum DuplicateType { ALL, REPLACE, CONCATENTATE, CANCEL }

        protected override string PageUrl => PagePath + "/GetAssignedReviewers.aspx";
    }
}
