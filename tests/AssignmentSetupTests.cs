/*
 * Runs the program end to end on scripted console commands and checks the printed text: tree nodes
 * added, views swapped, grid rows shown, validation messages, and applets opened and closed. Each
 * test gets a database file of its own, so assignment keys in the assertions count from 1 in every
 * run. A grid row prints as key, reviewer and area joined by bars, so a line such as "  2 | E200 |
 * North" pins both the saved values and the key the database gave. The constants chain the
 * commands that reach a group's node before the step under test.
 */
using System;
using System.IO;
using Xunit;

// The connection string is one setting of the host, so the runs go one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the start command's host with typed commands, on a new database made from the schema and the sample data.
/// </summary>
public class AssignmentSetupTests
{
    /// <summary>
    /// Expands each level from the root down to the review type node REVW_1_1, so that its group
    /// nodes, City among them, exist for the later select and menu commands.
    /// </summary>
    private const string ToHealthGroups = "expand treeNodeAppTypes\nexpand TCAT_2\nexpand TYPE_1\nexpand REVW_1_1\n";
    private const string City = "AGRP*CITY*1*1";

    /// <summary>
    /// The default access list holds both access keys; the Get Assignments menu test passes them
    /// one at a time.
    /// </summary>
    private static string Run(string commands, string access = "3761,3763")
    {
        var output = new StringWriter();
        string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        Program.Run(new[] { "--db", db, "--access", access }, new StringReader(commands), output);
        return output.ToString();
    }

    /// <summary>What the host printed after the last run of a command.</summary>
    private static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command));

    [Fact]
    public void OpenScreenShowsTreeWithRootAndKeepsAssignmentCollection()
    {
        string output = Run("");
        Assert.Contains("applet AssignmentSetupApplet opened; components: TradeLicenseReviewAssignment", output);
        Assert.Contains("node treeNodeAppTypes \"Trade Licence Types\"", output);
        Assert.Contains("view uccTypes: ReviewAssignmentBlank.ascx", output);
    }

    [Fact]
    public void BrowseTreeMarksLeavesAndShowsGroupsInForce()
    {
        string output = Run(ToHealthGroups + "expand TCAT_3\nexpand TCAT_4\nexpand TYPE_2\n");
        Assert.Contains("add TCAT_5 \"Entertainment\" under treeNodeAppTypes", output);
        Assert.Contains("leaf TCAT_5", output);
        Assert.DoesNotContain("leaf TCAT_2", output);
        Assert.True(output.IndexOf("add TCAT_4 ") < output.IndexOf("add TYPE_1 "), "subcategories come before licence types");
        Assert.Contains("leaf TYPE_4", output);
        Assert.DoesNotContain("leaf TYPE_1", output);
        // The printed menu part checks that the Get Assignments menu is offered on both the review
        // type node and the group node when access is full.
        Assert.Contains("add REVW_1_1 \"HLT - Health Inspection\" under TYPE_1 [page] menu: Get Assignments", output);
        // The same review type text under TYPE_2 shows one review type listed under two licence
        // types.
        Assert.Contains("add REVW_1_2 \"HLT - Health Inspection\" under TYPE_2", output);
        Assert.Contains("add " + City + " \"CITY\" under REVW_1_1 [page] menu: Get Assignments", output);
        Assert.Contains("add AGRP*COUNTY_EAST*1*1 ", output);
        Assert.Contains("leaf " + City, output);
        Assert.DoesNotContain("OLD_DISTRICT", output);
        Assert.DoesNotContain("NEW_REGION", output);
    }

    [Theory]
    [InlineData("3761")]
    [InlineData("3763")]
    public void GetAssignmentsMenuNeedsBothAccessKeys(string access)
    {
        // With a single access key the nodes still appear, but none carries a menu, so the menu
        // command ends in the host's error.
        string output = Run(ToHealthGroups + "menu " + City + " Get Assignments\n", access);
        Assert.Contains("add REVW_1_1 ", output);
        Assert.Contains("add " + City + " ", output);
        Assert.DoesNotContain("menu:", output);
        Assert.Contains("error: No menu Get Assignments on " + City, output);
    }

    [Fact]
    public void SelectingGroupShowsItsAssignments()
    {
        // The assignment is added to the COUNTY_EAST group before City is selected, so City's
        // reloaded grid must not show E100.
        string output = Run(ToHealthGroups + "select AGRP*COUNTY_EAST*1*1\nadd gdAssignmentList gcReviewer=E100 gcAssignmentArea=North\nselect " + City + "\n");
        Assert.Contains("view uccTypes: AssignmentSetupGrid.ascx", output);
        Assert.Contains("  1 | E100 | North", output);
        string city = After(output, "select " + City);
        Assert.Contains("grid uccTypes_gdAssignmentList (TradeLicenseReviewAssignment): Assignment Key | Reviewer | Assignment Area", city);
        Assert.DoesNotContain("E100", city);
    }

    [Fact]
    public void SelectingOtherNodeShowsBlankView()
    {
        string output = Run(ToHealthGroups + "select " + City + "\nselect REVW_1_1\n");
        string blank = After(output, "select REVW_1_1");
        Assert.Contains("view uccTypes: ReviewAssignmentBlank.ascx", blank);
        Assert.DoesNotContain("grid ", blank);
    }

    [Fact]
    public void AddSavesAssignmentAndRefusesAreaHeldInSameReviewTypeAndGroup()
    {
        string output = Run(ToHealthGroups + "expand REVW_2_1\nselect " + City + "\n" +
            "add gdAssignmentList gcReviewer=E100 gcAssignmentArea=North\n" +
            "add gdAssignmentList gcReviewer=E300 gcAssignmentArea=North\n" +
            "select " + City + "\n" +
            "select AGRP*COUNTY_EAST*1*1\nadd gdAssignmentList gcReviewer=E200 gcAssignmentArea=North\n" +
            "select AGRP*CITY*2*1\nadd gdAssignmentList gcReviewer=E200 gcAssignmentArea=North\n");
        Assert.Contains("  1 | E100 | North", output);
        // The validation line must follow the command's echo directly and be tied to the reviewer
        // cell of the grid inside the uccTypes view.
        Assert.Contains("> add gdAssignmentList gcReviewer=E300 gcAssignmentArea=North" + Environment.NewLine +
            "validation uccTypes_gdAssignmentList!gcReviewer: The assignment area has been assigned to another reviewer.", output);
        Assert.DoesNotContain("E300", After(output, "select " + City));
        // Key 2 rather than 3 shows that the refused E300 row was never inserted. The same area is
        // still allowed in another group, and again, as key 3, under AGRP*CITY*2*1.
        Assert.Contains("  2 | E200 | North", After(output, "select AGRP*COUNTY_EAST*1*1"));
        Assert.Contains("  3 | E200 | North", After(output, "select AGRP*CITY*2*1"));
        // Only the E300 add may raise a validation message.
        Assert.Single(output.Split("validation "), s => s.StartsWith("uccTypes"));
    }

    [Fact]
    public void UpdateKeepsOwnAreaAndRefusesAreaOfAnother()
    {
        string output = Run(ToHealthGroups + "select " + City + "\n" +
            "add gdAssignmentList gcReviewer=E100 gcAssignmentArea=North\n" +
            "add gdAssignmentList gcReviewer=E200 gcAssignmentArea=South\n" +
            "update gdAssignmentList 2 gcReviewer=E300\n" +
            "update gdAssignmentList 2 gcAssignmentArea=North\n" +
            "select " + City + "\n");
        // Changing only the reviewer keeps South, the row's own area, so the update must pass the
        // clash check.
        string own = After(output, "update gdAssignmentList 2 gcReviewer=E300");
        Assert.Contains("  2 | E300 | South", own);
        Assert.Contains("validation uccTypes_gdAssignmentList!gcReviewer: The assignment area has been assigned to another reviewer.", After(output, "update gdAssignmentList 2 gcAssignmentArea=North"));
        // The refused area change leaves row 2 as it was stored before.
        Assert.Contains("  2 | E300 | South", After(output, "select " + City));
    }

    [Fact]
    public void DeleteRemovesAssignment()
    {
        string output = Run(ToHealthGroups + "select " + City + "\n" +
            "add gdAssignmentList gcReviewer=E100 gcAssignmentArea=North\n" +
            "add gdAssignmentList gcReviewer=E200 gcAssignmentArea=South\n" +
            "delete gdAssignmentList 1\nselect " + City + "\n");
        string reloaded = After(output, "select " + City);
        Assert.DoesNotContain("E100", reloaded);
        // Row 2 keeps its key after row 1 is deleted.
        Assert.Contains("  2 | E200 | South", reloaded);
    }

    [Fact]
    public void LookupPicksReviewerFromEmployeePopup()
    {
        string output = Run(ToHealthGroups + "select " + City + "\nlookup gdAssignmentList gcReviewer\npick gdEmployees E200\n" +
            "add gdAssignmentList gcAssignmentArea=North\n");
        Assert.Contains("applet EmployeePopupIDApplet opened", output);
        // The popup's employee grid is printed once the lookup runs.
        Assert.Contains("  E300 | Chloe Lindqvist", After(output, "lookup"));
        // Picking a row writes its value into the reviewer cell of the assignment grid. The next
        // add then uses that value, as row 1 with E200 shows.
        Assert.Contains("value uccTypes_gdAssignmentList!gcReviewer = E200", After(output, "pick"));
        Assert.Contains("  1 | E200 | North", After(output, "add"));
    }

    [Fact]
    public void LookupCancelledLeavesCell()
    {
        string output = Run(ToHealthGroups + "select " + City + "\nadd gdAssignmentList gcReviewer=E100 gcAssignmentArea=North\n" +
            "lookup gdAssignmentList gcReviewer\nclick btnCancel\nupdate gdAssignmentList 1 gcAssignmentArea=East\n");
        Assert.Contains("applet EmployeePopupIDApplet closed", output);
        // No "value " line at all means the cancel wrote nothing back, so the update keeps E100.
        Assert.DoesNotContain("value ", output);
        Assert.Contains("  1 | E100 | East", After(output, "update"));
    }

    /// <summary>
    /// Adds key 1 under AGRP*CITY*2*1 and key 2 under AGRP*COUNTY_EAST*2*1; these are the source
    /// rows the copy tests read.
    /// </summary>
    private const string FireAssignments = ToHealthGroups + "expand REVW_2_1\nselect AGRP*CITY*2*1\nadd gdAssignmentList gcReviewer=E100 gcAssignmentArea=North\n" +
        "select AGRP*COUNTY_EAST*2*1\nadd gdAssignmentList gcReviewer=E200 gcAssignmentArea=South\n";
    /// <summary>
    /// Picks the popup review type row whose key field is 2, then confirms.
    /// </summary>
    private const string GetFromFire = "pick gdReviewTypes 2\nclick btnOK\n";

    [Fact]
    public void GetAssignmentsForReviewTypeCopiesSourceRowsOfLicenseType()
    {
        // Key 3 goes to a group of another licence type. The copy into REVW_1_1 may take only keys
        // 1 and 2, so City's copied row gets key 4 and E300 never appears there.
        string output = Run(FireAssignments + "expand TCAT_3\nexpand TYPE_3\nexpand REVW_2_3\nselect AGRP*CITY*2*3\n" +
            "add gdAssignmentList gcReviewer=E300 gcAssignmentArea=East\n" +
            "menu REVW_1_1 Get Assignments\n" + GetFromFire + "select " + City + "\n" +
            "menu REVW_1_1 Get Assignments\nclick btnReplace\n" + GetFromFire + "select AGRP*COUNTY_EAST*1*1\n");
        // The first menu goes straight to the popup, with no Assignments Exist page, because
        // REVW_1_1 has no assignments yet.
        Assert.StartsWith("> menu REVW_1_1 Get Assignments" + Environment.NewLine + "applet GetAssignedReviewersApplet opened", output.Substring(output.IndexOf("> menu REVW_1_1")));
        Assert.Contains("  1 | HLT | Health Inspection", output);
        string city = After(output, "select " + City);
        Assert.Contains("  4 | E100 | North", city);
        Assert.DoesNotContain("E300", city.Substring(0, city.IndexOf("> menu")));
        Assert.Contains("page HasReviewAssignments.aspx opened (modal \"Assignments Exist\")", After(output, "menu REVW_1_1"));
        string county = After(output, "select AGRP*COUNTY_EAST*1*1");
        // Key 7 present and key 5 absent show that Replace deleted the first copy before copying
        // again.
        Assert.Contains("  7 | E200 | South", county);
        Assert.DoesNotContain("  5 |", county);
    }

    [Fact]
    public void GetAssignmentsForGroupCopiesThatGroupOnly()
    {
        // City is empty here, so the menu opens no Assignments Exist page. Only AGRP*CITY*2*1's
        // row is copied, as key 3, and COUNTY_EAST's row stays out.
        string output = Run(FireAssignments + "menu " + City + " Get Assignments\n" + GetFromFire + "select AGRP*COUNTY_EAST*1*1\n");
        Assert.DoesNotContain("Assignments Exist", output);
        Assert.Contains("view uccTypes: AssignmentSetupGrid.ascx", After(output, "click btnOK"));
        Assert.Contains("  3 | E100 | North", After(output, "click btnOK"));
        Assert.DoesNotContain("E200", After(output, "select AGRP*COUNTY_EAST*1*1"));
    }

    [Theory]
    [InlineData("btnReplace", "  4 | E100 | North\n")]
    [InlineData("btnAdd", "  3 | E300 | West\n  4 | E100 | North\n")]
    [InlineData("btnCancel", "  3 | E300 | West\n")]
    public void AssignmentsExistPageReplacesAddsOrCancels(string button, string rows)
    {
        // City already holds E300 West as key 3, so the menu opens the Assignments Exist page
        // before any popup.
        string output = Run(FireAssignments + "select " + City + "\nadd gdAssignmentList gcReviewer=E300 gcAssignmentArea=West\n" +
            "menu " + City + " Get Assignments\nclick " + button + "\n" + (button == "btnCancel" ? "" : GetFromFire));
        Assert.Contains("page HasReviewAssignments.aspx opened (modal \"Assignments Exist\")", output);
        Assert.Equal(button != "btnCancel", output.Contains("applet GetAssignedReviewersApplet opened"));
        // Newlines are normalised so that the expected rows can end in plain line feeds. The last
        // grid printed must end with exactly these rows.
        Assert.EndsWith("Assignment Key | Reviewer | Assignment Area\n" + rows, output.Replace(Environment.NewLine, "\n"));
    }

    [Theory]
    [InlineData("btnClose")]
    [InlineData("btnOK")]
    public void CloseEndsRunAndClearsState(string button)
    {
        // The trailing expand never runs: closing the first applet stops the command loop, so the
        // closing line is the last output.
        string output = Run(ToHealthGroups + "select " + City + "\nclick " + button + "\nexpand TCAT_3\n");
        Assert.EndsWith("applet AssignmentSetupApplet closed; state values left: 0" + Environment.NewLine, output);
    }
}
