<%@ Page Language="C#" %>
<html>
<head><title>Review Assignment Setup</title></head>
<body>
<form>
<wx:Tree id="trApplicationTypeTree" OnExpand="ExpandSelectedNode" OnSelect="DisplayNodeGrid">
    <wx:TreeNode id="treeNodeAppTypes" Text="Trade Licence Types"/>
</wx:Tree>
<wx:View id="uccTypes" Src="ReviewAssignmentBlank.ascx"/>
<wx:Button id="btnOK" Text="OK" OnClick="OnValidate"/>
<wx:Button id="btnClose" Text="Close" OnClick="OnClose"/>
</form>
</body>
</html>
