<%@ Page Language="C#" %>
<html>
<head><title>Clone Review and Assignment</title></head>
<body>
<form>
<p>Get the assigned reviewers of the review type chosen here.</p>
<wx:Grid id="gdReviewTypes" Component="ReviewTypes" KeyField="ReviewTypeKey">
    <wx:Column id="gcReviewTypeKey" DisplayName="Review Type Key" Field="ReviewTypeKey"/>
    <wx:Column id="gcCode" DisplayName="Code" Field="Code"/>
    <wx:Column id="gcDescription" DisplayName="Description" Field="Description"/>
</wx:Grid>
<wx:Button id="btnOK" Text="OK" OnClick="OnOK"/>
<wx:Button id="btnCancel" Text="Cancel" OnClick="OnCancel"/>
</form>
</body>
</html>
