// Stand-in of the application's employee popup (Welririx.Resources): lists the rows of the Employee
// table in a grid; picking one closes it with the grid's state, the chosen EmployeeID as SelectedKey.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources
{
    public class Employee
    {
        public string EmployeeID { get; set; }
        public string Name { get; set; }
    }

    public class EmployeePopupIDApplet : VisualApplet
    {
        private const string m_EMPLOYEES = "Employees";
        private const string m_EMPLOYEE_GRID_ID = "gdEmployees";

        protected internal override string PageUrl => PagePath + "/EmployeePopup.aspx";

        protected internal override Result SetDefaultValues()
        {
            var employees = new List<Employee>();
            using (var connection = new SqliteConnection(ServerApplication.ConnectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "SELECT EmployeeID, FirstName || ' ' || LastName FROM Employee ORDER BY EmployeeID";
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        employees.Add(new Employee { EmployeeID = reader.GetString(0), Name = reader.GetString(1) });
                    }
                }
            }
            CompList.Add(employees, m_EMPLOYEES);
            return Result.Success;
        }

        public Result OnEmployeeSelect() => CloseView(GetControlValue(m_EMPLOYEE_GRID_ID));

        /// <summary>Closes with no selected key.</summary>
        public Result OnCancel() => CloseView(new GridState());
    }
}
