<%@ Control Language="C#" %>
<wx:Grid id="gdAssignmentList" Component="TradeLicenseReviewAssignment" KeyField="AssignmentKey">
    <wx:Column id="gcAssignmentKey" DisplayName="Assignment Key" Field="AssignmentKey"/>
    <wx:Column id="gcReviewer" DisplayName="Reviewer" Field="Reviewer.EmployeeID" OnLookup="ReviewerPopupSearch"/>
    <wx:Column id="gcAssignmentArea" DisplayName="Assignment Area" Field="AssignmentArea"/>
</wx:Grid>
