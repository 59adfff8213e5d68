<%@ Page Language="C#" %>
<html>
<head><title>Assignments Exist</title></head>
<body>
<form>
<p>Assignments exist. Replace them, add to them, or get none?</p>
<wx:Button id="btnReplace" Text="Replace" OnClick="OnHasAssignmentsReplaceClick"/>
<wx:Button id="btnAdd" Text="Add" OnClick="OnHasAssignmentsAddClick"/>
<wx:Button id="btnCancel" Text="Cancel" OnClick="OnHasAssignmentsCancelClick"/>
</form>
</body>
</html>
