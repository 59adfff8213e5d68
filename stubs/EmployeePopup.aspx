<%-- Stand-in of the employee popup's page. --%>
<html>
<body>
<form>
<wx:Grid id="gdEmployees" Component="Employees" KeyField="EmployeeID" OnSelect="OnEmployeeSelect">
    <wx:Column id="gcEmployeeID" DisplayName="Employee ID" Field="EmployeeID"/>
    <wx:Column id="gcName" DisplayName="Name" Field="Name"/>
</wx:Grid>
<wx:Button id="btnCancel" Text="Cancel" OnClick="OnCancel"/>
</form>
</body>
</html>
