using System;
using System.Collections;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

using Welririx.Core;
using Welririx.Core.Business;

using Welririx.Resources;


namespace Welririx.CDR.TradeLicense
{
	/// <summary>
	/// Applet for setting up trade license review assignments.
	/// </summary>
	public class AssignmentSetupApplet : VisualApplet
	{
        #region Private Variables
        /// <summary>
        /// Id under which the shared assignment collection sits in CompList; SetDefaultValues
        /// registers it and LoadAssignmentCollection looks it up again, so both must use this same
        /// id or loading silently does nothing.
        /// </summary>
        private const string m_ASSIGNCOL = "TradeLicenseReviewAssignment";

        /// <summary>
        /// Id of the tree control: GetControlValue with it yields the TreeSelectionState whose
        /// ActionNodeId drives expansion, grid display and both Get Assignments handlers, and every
        /// tree command queued on the page targets it.
        /// </summary>
        private const string m_LICTYPE_TREE_ID        = "trApplicationTypeTree";            
        /// <summary>
        /// The root node id is matched literally in ExpandSelectedNode, and ExpandRootNode fills
        /// that node with the categories and license types whose parent key is m_ROOT_KEY.
        /// </summary>
        private const string m_ROOT_ID                = "treeNodeAppTypes";
        private const int m_ROOT_KEY                  = 1;

        /// <summary>
        /// This is only the end of the real control name; GetControlName and GetGridName search
        /// ControlValues for a key ending with it.
        /// </summary>
        private const string m_ASSIGNMENT_GRID_ID     = "gdAssignmentList";

        /// <summary>
        /// Selection keys written by DisplayNodeGrid from an AGRP* node id and read by
        /// LoadAssignmentCollection, SaveAssignment and the grid callbacks. The keys are stored as
        /// boxed ints and the group as a string, so reading them before any group node has been
        /// selected makes the unboxing casts throw.
        /// </summary>
        private const string m_ASSIGN_LICTYPE_KEY     = "AssignmentLicTypeKey";
        private const string m_ASSIGN_REVIEWTYPE_KEY  = "AssignmentReviewTypeKey";
        private const string m_ASSIGN_GROUP           = "AssignmentGroup";
        /// <summary>
        /// CurrentPage names the page the applet treats as showing; InitialLoad runs the base load
        /// only while it is the tree page, and the modal flow switches it to
        /// HasReviewAssignments.aspx and back. ActivePage receives VContext.Page on every
        /// InitialLoad.
        /// </summary>
        private const string m_CURRENTPAGE            = "CurrentPage"; 
        private const string m_ACTIVEPAGE             = "ActivePage"; 

        /// <summary>
        /// The GET keys carry a Get Assignments request across the modal window to
        /// OnCloneTypeSelect; an empty group string there marks a request that came from a
        /// review-type node rather than a group node.
        /// </summary>
        private const string m_GET_LICTYPE_KEY        = "GetAssignmentLicTypeKey";
        private const string m_GET_REVIEWTYPE_KEY     = "GetAssignmentReviewTypeKey";
        private const string m_GET_GROUP              = "GetAssignmentGroup";


        /// <summary>
        /// Icon names per node kind: categories use the folder icon, while license types, review
        /// types and assignment groups all use the page icon.
        /// </summary>
        private const string m_AppCatImageFile          = "folder";
        private const string m_AppTypeImageFile         = "page";
        private const string m_ReviewImageFile          = "page";
        private const string m_AssignmentGroupImageFile = "page";
        #endregion

        #region Properties
        /// <summary>
        /// The tree page under the applet's page path; InitView shows it and the CurrentPage state
        /// value compares against the same file name.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return base.PagePath + "/" + "AssignmentSetupTree.aspx";
            }
        }
        /// <summary>
        /// Session key for the popup return path, built from the instance id so separate applet
        /// instances in one session keep separate values; ReviewerPopupSearch writes it and
        /// EmployeePopupClosed reads and removes it.
        /// </summary>
        protected string SessionPopupSource
        {
            get
            {
                return VContext.InstanceId + "_SOURCE";
            }
        }
        #endregion	
		
        #region Initialization
        /// <summary>
        /// The base defaults run first, and only when they succeed is the assignment collection
        /// created, and only if CompList does not already hold one, so repeated calls keep the same
        /// instance and its loaded rows. If creation returns null nothing is registered and
        /// LoadAssignmentCollection later skips loading. An exception is shown in an error box and
        /// the result from the base call is returned.
        /// </summary>
        protected override Result SetDefaultValues()
        {            
            Result result = Result.Success;
            try
            {
                result = base.SetDefaultValues();
                if (result.IsSuccess)
                {
                    ITradeLicenseReviewAssignmentCollection assignmentColl = (ITradeLicenseReviewAssignmentCollection)this.CompList.GetByID(m_ASSIGNCOL);
                    if (assignmentColl == null)
                    {
                        assignmentColl = (ITradeLicenseReviewAssignmentCollection)this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignmentCollection", this.CurrentUser);
                        if (assignmentColl != null)
                        {
                            CompList.Add(assignmentColl, m_ASSIGNCOL); 
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }

        /// <summary>
        /// Removes every state value this applet writes, the selection keys, both page markers and
        /// the GET keys, after the base cleanup, so a later run of the applet starts without a
        /// stale selection.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(m_ASSIGN_LICTYPE_KEY);
            ClearStateValue(m_ASSIGN_REVIEWTYPE_KEY); 
            ClearStateValue(m_ASSIGN_GROUP);             
            ClearStateValue(m_CURRENTPAGE);             
            ClearStateValue(m_ACTIVEPAGE);             
 
            ClearStateValue(m_GET_LICTYPE_KEY);
            ClearStateValue(m_GET_REVIEWTYPE_KEY);
            ClearStateValue(m_GET_GROUP);
        }	
        #endregion

        #region InitView and InitialLoad
        /// <summary>
        /// Marks the tree page as current before showing it, so the next InitialLoad performs the
        /// base load.
        /// </summary>
        public override Result InitView()
        {   
            SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
            return SetViewPage(this.PageUrl);      
        }
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // First get the active page that was opened
            SaveStateValue(m_ACTIVEPAGE, VContext.Page);              
            // Falls back to the tree page when no CurrentPage has been saved, so a first load with
            // empty state also runs the base load.
            string sCurrentPage = "AssignmentSetupTree.aspx"; 
            if (this.GetStateValue(m_CURRENTPAGE) != null)
            {
                sCurrentPage = this.GetStateValue(m_CURRENTPAGE).ToString();
            }
            

            // The following is done only when the tree page is the current page.
              
            if (sCurrentPage == "AssignmentSetupTree.aspx")
            {
                // When the modal HasReviewAssignments.aspx is current, the base load is skipped
                // and Success is returned; an exception from the base load is shown in an error
                // box and the initial Success is returned.
                try
                {
                    result = base.InitialLoad();
                }
                catch (System.Exception ex)
                {
                    this.OpenErrorBox(ex);
                }
            }
            return result;
        }
        #endregion
        
        #region Trade License Type Tree Processing
        /// <summary>
        /// Adds the subcategories and license types whose parent key is m_ROOT_KEY under the fixed
        /// root node.
        /// </summary>
        public Result ExpandRootNode()
        {
            return PopulateAppTypeCategory(m_ROOT_KEY, m_ROOT_ID);        
        }
        /// <summary>
        /// Handles expansion of whichever node the tree reports in ActionNodeId, choosing the
        /// loader by prefix. A missing selection state returns Success with no commands;
        /// exceptions, for example from parsing a non-numeric key, go to an error box.
        /// </summary>
        public Result ExpandSelectedNode()
        {
            Result result = Result.Success;

            try
            {
                TreeSelectionState tState = GetControlValue(m_LICTYPE_TREE_ID) as TreeSelectionState;
                if (tState == null) return result;

                string nodeId = tState.ActionNodeId;

                // Queued ahead of any child-adding command, whatever the prefix; an id with none
                // of the known prefixes, such as an AGRP* group node, gets only this reset and a
                // Success result.
                Page.AddCommand(new CmdResetNode(m_LICTYPE_TREE_ID, nodeId));

                if (nodeId == m_ROOT_ID)
                {
                    result = ExpandRootNode();
                }
                else if (nodeId.StartsWith("TCAT_"))
                {
                    // For "TCAT_15", Substring(5, 7 - 5) gives "15", so nKey is 15 and both the
                    // subcategories and the license types of category 15 are added beneath that
                    // node.
                    int nKey = Converter.CastToInt(nodeId.Substring(5,(nodeId.Length - 5)));
                    result = PopulateAppTypeCategory(nKey, nodeId);
                }
                else if (nodeId.StartsWith("TYPE_"))
                {
                    // TYPE_ nodes receive their review-type children here, and REVW_ nodes receive
                    // the assignment group nodes in the next branch.
                    result = PopulateAppType(nodeId);
                }
                else if (nodeId.StartsWith("REVW_"))
                {   
                    result = AddAssignmentGroupNode(nodeId);
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }
        #endregion

        #region Display Assignment Grid
        /// <summary>
        /// Shows the assignment grid for a selected group node: it parses the three keys out of the
        /// AGRP* id, stores them in page state for the grid callbacks, reloads the shared
        /// collection and swaps the grid control into the "uccTypes" container. Any other node, or
        /// a failed load, puts the blank control in that container instead.
        /// </summary>
        public Result DisplayNodeGrid()
        {   
            Result result = Result.Success;

            try
            {
                TreeSelectionState tState = GetControlValue(m_LICTYPE_TREE_ID) as TreeSelectionState;
                if (tState == null) return result;

                string nodeId = tState.ActionNodeId;

                // For "AGRP*NORTH*12*7": the first '*' after the prefix is at index 10 (nLev1) and
                // the last at 13 (nLev2), which yields license type 7, review type 12 and group
                // "NORTH". The group text ends at the first '*' after the prefix, so group ids are
                // expected to contain no '*'.
                if (nodeId != null && nodeId != "" && nodeId.StartsWith("AGRP*"))
                {
                    // nLev1 is the position of the separator (*) after the group ID
                    int nLev1 = nodeId.Substring(5).IndexOf("*") + 5;
                    int nLev2 = nodeId.LastIndexOf("*");

                    // the LicenseType key is after the last separator (*)
                    int nLicTypeKey = Converter.CastToInt(nodeId.Substring(nLev2 + 1));
                    this.SaveStateValue(m_ASSIGN_LICTYPE_KEY, nLicTypeKey);

                    // the ReviewType key is between the last two separators (*)
                    int nReviewTypeKey = Converter.CastToInt(nodeId.Substring(nLev1 + 1, (nLev2 - nLev1 - 1)));
                    this.SaveStateValue(m_ASSIGN_REVIEWTYPE_KEY, nReviewTypeKey);

                    // the Group ID is after the AGRP* and before the next separator (*)
                    string sAssignmentGroup = nodeId.Substring(5, (nLev1 - 5));
                    this.SaveStateValue(m_ASSIGN_GROUP, sAssignmentGroup);

                    // The grid appears only after a successful load; any other result, including a
                    // failing Clear or a failing group lookup, shows the blank control in the same
                    // container.
                    result = LoadAssignmentCollection();
                    if (result.IsSuccess)
                    {
                        CmdSwapView swapCmd;
                        SwapView("uccTypes", this.PagePath + "/AssignmentSetupGrid.ascx", out swapCmd);
                    }
                       
                    // Load a blank page if no assignment collection found
                    else
                    {
                        SwapView("uccTypes", this.PagePath + "/ReviewAssignmentBlank.ascx");
                    }
                }
                    // Load a blank page if not a valid reviewtype to display assignments
                else
                {
                    SwapView("uccTypes", this.PagePath + "/ReviewAssignmentBlank.ascx");
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }
        #endregion
        
        #region Close and Validate
        /// <summary>
        /// Both handlers only close the view; neither writes anything, since grid edits go to the
        /// components in the grid callbacks as they happen.
        /// </summary>
        public Result OnClose()
        {   
            return CloseView();
        }
        public Result OnValidate()
        {	
            return CloseView();
        }
        #endregion        
        
        #region GridControl Functions
        /// <summary>
        /// Returns the first ControlValues key that ends with sName, or an empty string when none
        /// does; dictionary enumeration order decides the winner if several keys share the ending.
        /// Used to aim the validation message at the grid's reviewer column.
        /// </summary>
        private string GetGridName(string sName)
        {	
            string sGrid = "";
            string sControl = "";

            IDictionaryEnumerator itr = VContext.ControlValues.GetEnumerator(); 
            if (itr != null)
            {
                while (itr.MoveNext())
                {   
                    sControl = itr.Key.ToString();           
                    if (sControl.EndsWith(sName))
                    {		                    		                       		
                        sGrid = sControl;
                        break;
                    }
                }
            }	
            return sGrid;
        }	
        /// <summary>
        /// The component-id overload ignores comp and forwards, so both entry points behave the
        /// same; the update and delete pairs below follow the same pattern.
        /// </summary>
        protected override Result AddGridRows(GridState grid, string comp)
        {
            return AddGridRows(grid);
        }
        /// <summary>
        /// Only the first added row is checked and saved, and SaveAssignment likewise reads
        /// AddedRows[0]. The area check passes 0 as the assignment key. If CheckAssignmentArea
        /// reports the area as taken, or returns a failed result, nothing is saved and the reviewer
        /// column gets the validation message. When the component cannot be created the check is
        /// skipped and the save still runs.
        /// </summary>
        protected override Result AddGridRows(GridState grid)
        {  
            Result result = Result.Success;
            try
            {
                IEnumerator itr;
                bool bAreaFound = false;

                itr = grid.AddedRows.GetEnumerator();
                // Assumes at least one added row; the area cell is read with ToString, so a null
                // value throws and is reported through the error box.
                itr.MoveNext();
                GridState.GridRow gRow = (GridState.GridRow)itr.Current;

                string assignmentArea = gRow.Cells["gcAssignmentArea"].Value.ToString();             

                ITradeLicenseReviewAssignment assignment = (ITradeLicenseReviewAssignment)this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignment", this.CurrentUser);
                if (assignment != null)
                {
                    // Review type and group come from the state stored when the group node was
                    // selected, not from the row itself.
                    int nReviewType = (int)this.GetStateValue(m_ASSIGN_REVIEWTYPE_KEY); 
                    string sGroup   = (string)this.GetStateValue(m_ASSIGN_GROUP);

                    result = assignment.CheckAssignmentArea(nReviewType, 0, sGroup, assignmentArea, ref bAreaFound);
                }
                if (result.IsSuccess && !bAreaFound)                  
                {
                    result = SaveAssignment(false);
                }
                else
                {
                    string sErrMsg = "The assignment area has been assigned to another reviewer.";
                    base.SetValidationMessage(this.GetGridName(m_ASSIGNMENT_GRID_ID) + "!gcReviewer", sErrMsg);
                }
                    
            }
            catch (System.Exception ex)
            {
                this.OpenErrorBox(ex);
            }
            return result;
        }

        protected override Result UpdateGridRows(GridState grid, string comp)
        {
            return UpdateGridRows(grid);
        }
        /// <summary>
        /// Mirrors AddGridRows but passes the row's gcAssignmentKey to CheckAssignmentArea where
        /// the add path passes 0, and saves with bUpdate set. int.Parse throws on an empty or
        /// non-numeric key, which ends in the error box with nothing saved.
        /// </summary>
        protected override Result UpdateGridRows(GridState grid)
        {
            Result result = Result.Success;
            
            try
            {
                IEnumerator itr;
                bool bAreaFound = false;

                itr = grid.UpdatedRows.GetEnumerator();
                itr.MoveNext();
                GridState.GridRow gRow = (GridState.GridRow)itr.Current;

                string assignmentArea = gRow.Cells["gcAssignmentArea"].Value.ToString();             
                
                ITradeLicenseReviewAssignment assignment = (ITradeLicenseReviewAssignment)this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignment", this.CurrentUser);
                if (assignment != null)
                {
                    int nReviewType = (int)this.GetStateValue(m_ASSIGN_REVIEWTYPE_KEY); 
                    int nAssignKey = int.Parse(gRow.Cells["gcAssignmentKey"].Value.ToString());
                    string sGroup   = (string)this.GetStateValue(m_ASSIGN_GROUP);

                    result = assignment.CheckAssignmentArea(nReviewType, nAssignKey, sGroup, assignmentArea, ref bAreaFound);
                }
                if (result.IsSuccess && !bAreaFound)
                {
                    result = SaveAssignment(true);
                }
                else
                {
                    string sErrMsg = "The assignment area has been assigned to another reviewer.";
                    base.SetValidationMessage(this.GetGridName(m_ASSIGNMENT_GRID_ID) + "!gcReviewer", sErrMsg);
                }                                 
            }
            catch (System.Exception ex)
            {
                this.OpenErrorBox(ex);
            }                
            return result;
        }

        protected override Result DeleteGridRows(GridState grid, string comp)
        {
            return DeleteGridRows(grid);
        }
        /// <summary>
        /// Only the first deleted key is handled. The record is loaded first and deleted only when
        /// the load succeeds with a code other than NoDataFound; after a successful delete the
        /// collection is reloaded and the grid refreshed. For a missing record the load result is
        /// returned and nothing is deleted.
        /// </summary>
        protected override Result DeleteGridRows(GridState grid)
        {
            Result result = Result.Success;
            try
            {
                int nDeletedKey = Converter.CastToInt(grid.DeletedKeys[0].ToString());

                // Delete the row through the Assignment component           
                ITradeLicenseReviewAssignment assignment = (ITradeLicenseReviewAssignment) this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignment", this.CurrentUser);
                if (assignment != null)
                {
                    assignment.AssignmentKey = nDeletedKey;
                    result = assignment.LoadByKey();
                    if (result.IsSuccess && result.Code != Result.NoDataFound.Code)
                    {
                        result = assignment.DeleteReviewAssignment();
                        if (result.IsSuccess)
                        {
                            result = LoadAssignmentCollection();
                            if (result.IsSuccess)
                            {
                                grid.Refresh(true);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }
        #endregion
                
        #region Assignment Private Functions
        /// <summary>
        /// Writes the first added or updated grid row through a new assignment component. The row
        /// supplies key, reviewer and area; license type, review type and group come from page
        /// state. The grid is found through GetControlName, and an empty name or a missing
        /// GridState leaves the result at Success without writing anything.
        /// </summary>
        private Result SaveAssignment(bool bUpdate)
        {
            Result result = Result.Success;
            try
            {
                int nAssignmentKey     = 0;
                string sReviewerID    = "";
                string sAssignmentArea = "";

                bool bDoProcess = false;

  
                ITradeLicenseReviewAssignment assignment = (ITradeLicenseReviewAssignment) this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignment", this.CurrentUser);
                if (assignment != null)
                {
                    string sGridName = GetControlName(m_ASSIGNMENT_GRID_ID);
                    if (sGridName != null && sGridName.Length > 0)
                    {         
                        GridState grid = GetControlValue(sGridName) as GridState;
                        if (grid != null)
                        {
                            string dspName = "";
                            if (bUpdate)
                            {
                                // Cells are matched by column display name, so a renamed header
                                // stops that value being read and leaves its default (0 or empty).
                                // The break on "Assignment Area" leaves only the switch, so the
                                // loop moves on to the remaining cells just as continue does.
                                foreach (GridState.GridCell cell in grid.UpdatedRows[0].Cells)
                                {
                                    dspName = cell.Column.DisplayName;
                                    switch (dspName)
                                    {
                                        case "Assignment Key": nAssignmentKey    = Converter.CastToInt(cell.Value.ToString()); continue;
                                        case "Reviewer":       sReviewerID       = cell.Value.ToString(); continue;
                                        case "Assignment Area": sAssignmentArea  = cell.Value.ToString(); break;
                                        default:  continue;
                                    }                                
                                }
                                // An update goes ahead only if the stored assignment with the
                                // row's key still loads; otherwise the load result is returned and
                                // nothing is written.
                                assignment.AssignmentKey = nAssignmentKey;
                                result = assignment.LoadByKey();
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                     bDoProcess = true;
                                }
                            }
                            else
                            {
                                foreach (GridState.GridCell cell in grid.AddedRows[0].Cells)
                                {
                                    dspName = cell.Column.DisplayName;
                                    switch (dspName)
                                    {
                                        case "Assignment Key":  nAssignmentKey   = Converter.CastToInt(cell.Value.ToString()); continue;
                                        case "Reviewer":        sReviewerID      = cell.Value.ToString(); continue;                                        
                                        case "Assignment Area": sAssignmentArea  = cell.Value.ToString(); break;
                                        default:  continue;
                                    }                                
                                }
                                // New rows are always processed; the key read from an added row is
                                // not passed to the component on this path.
                                bDoProcess = true;  
                            }
                   
                            if (bDoProcess)
                            {                                        
                                // The parent keys come from the state set by DisplayNodeGrid, so
                                // every saved assignment belongs to the currently selected group
                                // node whatever the row holds.
                                int nLicTypeKey = (int)this.GetStateValue(m_ASSIGN_LICTYPE_KEY);
                                int nReviewKey = (int)this.GetStateValue(m_ASSIGN_REVIEWTYPE_KEY);
                                string sAssignGroup     = (string)this.GetStateValue(m_ASSIGN_GROUP);

                                assignment.TradeLicenseType.LicenseTypeKey = nLicTypeKey;
                                assignment.ReviewType.ReviewTypeKey = nReviewKey;                                            
                                assignment.AssignmentGroup.AssignmentGroup = sAssignGroup;
                                assignment.Reviewer.EmployeeID = sReviewerID;
                                assignment.AssignmentArea = sAssignmentArea;
                                
                                if(bUpdate)
                                {
                                    result = assignment.UpdateReviewAssignment();
                                }
                                else
                                {
                                    result = assignment.AddReviewAssignment();
                                }
                                // After a successful write the shared collection is reloaded and
                                // the grid refreshed, so it shows the stored data.
                                if (result.IsSuccess)
                                {
                                    result = LoadAssignmentCollection();
                                    if (result.IsSuccess)
                                    {
                                        grid.Refresh(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }

        /// <summary>
        /// Refills the shared collection for the selection in page state. It clears first, then
        /// resolves the group text to its key by loading a group component; only when that load
        /// succeeds without NoDataFound are review type, group key and license type set as filters
        /// and the collection loaded. With state 7, 12 and "NORTH", group "NORTH" is looked up and
        /// its key becomes the filter. An unknown group leaves the collection empty, and a missing
        /// collection returns Success with nothing loaded.
        /// </summary>
        private Result LoadAssignmentCollection()
        {
            Result result = Result.Success;
            try
            { 
                ITradeLicenseReviewAssignmentCollection assignmentColl = (ITradeLicenseReviewAssignmentCollection)this.CompList.GetByID(m_ASSIGNCOL);
                if (assignmentColl != null)
                {    
                    result = assignmentColl.Clear();
                    if (result.IsSuccess)
                    {   
                        int nLicTypeKey  = (int)this.GetStateValue(m_ASSIGN_LICTYPE_KEY); 
                        int nReviewTypeKey = (int)this.GetStateValue(m_ASSIGN_REVIEWTYPE_KEY);                      
                        string sGroup   = (string)this.GetStateValue(m_ASSIGN_GROUP);

                        ITradeLicenseReviewAssignmentGroup reviewAssignmentGroup = (ITradeLicenseReviewAssignmentGroup)this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignmentGroup", this.CurrentUser);
                        if (reviewAssignmentGroup != null)
                        {
                            reviewAssignmentGroup.AssignmentGroup = sGroup;

                            result = reviewAssignmentGroup.Load();
                            if (result.IsSuccess && result.Code != Result.NoDataFound.Code)
                            {
                                assignmentColl.ReviewType = nReviewTypeKey;
                                assignmentColl.AssignmentGroup = reviewAssignmentGroup.AssignmentGroupKey;                                   
                                assignmentColl.TradeLicenseType = nLicTypeKey;

                                result = assignmentColl.Load();
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }

        /// <summary>
        /// Close handler for the employee popup. It acts only when the first argument is a
        /// GridState and the session still holds the return path saved by ReviewerPopupSearch. The
        /// path is removed before use, so a second call finds nothing, and the grid's SelectedKey
        /// is written into the control at that path; a null selection leaves the control unchanged.
        /// Every other call returns Success.
        /// </summary>
        public Result EmployeePopupClosed(params object[] info)
        {
            Result result = Result.Success;

            if (info != null)
            {
                if (info.Length > 0 && (info[0] is GridState && VContext.Session[SessionPopupSource] != null))
                {
                    string sPath = VContext.Session[SessionPopupSource].ToString();
						
                    VContext.Session.Remove(SessionPopupSource);

                    GridState grid = info[0] as GridState;
                    if (grid.SelectedKey != null)
                    {
                        result = SetControlValue(sPath, Converter.CastToString(grid.SelectedKey));
                    }
				}
			}
            return result;
		}

        /// <summary>
        /// Stores the id of the control that raised the search as the return path, then opens the
        /// employee popup applet with EmployeePopupClosed as its close handler.
        /// </summary>
        public Result ReviewerPopupSearch()
        {   
            VContext.Session[this.SessionPopupSource] = VContext.SourceID;
			return CallChildApplet("Welririx.Resources.EmployeePopupIDApplet", new EventDelegate(EmployeePopupClosed), false);
		}
        #endregion 

        // These functions check for existing assignments before getting assignments.
        #region Review Assigment and Clone Review and Assigment 
        /// <summary>
        /// Gets the assignments for a specific review type.
        /// </summary>
        /// <returns></returns>
        public Result OnReviewTypeGetAssignments()
        {
            // Context-command handler for review-type nodes. It reads both keys from the REVW_ id
            // and loads the assignments for that review type to decide between opening the
            // Assignments Exist modal and calling the reviewer applet directly. A collection that
            // cannot be created or a missing tree state returns Success with no action.
            Result result = Result.Success;

            ITradeLicenseReviewAssignmentCollection reviewAssignmentColl = (ITradeLicenseReviewAssignmentCollection)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignmentCollection", null, this.CurrentUser);
            TreeSelectionState tState = GetControlValue(m_LICTYPE_TREE_ID) as TreeSelectionState;

            if (reviewAssignmentColl != null && tState != null)
            {
                int nReviewTypeKey = 0;
                int nLicenseTypeKey = 0;
                string nodeId = tState.ActionNodeId;

                // For "REVW_12_7": Substring(5) is "12_7", whose '_' at index 2 puts nLev1 at 7;
                // nLev2 is also 7, so the review type is Substring(5, 2) = "12" and the license
                // type is Substring(8) = "7".
                int nLev1 = nodeId.Substring(5).IndexOf("_") + 5;
                int nLev2 = nodeId.LastIndexOf("_");


                // The following is done by structure.  
                //   The REVW_ is only specified prior to the ReviewType key on the nodeId.  

                // the LicenseType key is after the last separator (_)
                nLicenseTypeKey = Converter.CastToInt(nodeId.Substring(nLev2 + 1));

                // the ReviewType key is after "REVW_" & before the next separator (_)
                nReviewTypeKey = Converter.CastToInt(nodeId.Substring(5, nLev1 - 5));

                // Only the review type is set as a filter here, so assignments for this review
                // type under any group count as existing.
                reviewAssignmentColl.ReviewType = nReviewTypeKey; 
                result = reviewAssignmentColl.Load();  // Populate Assignment Collection

                if (result.IsSuccess)
                {
                    // When assignments exist, the keys and an empty group are cached and the modal
                    // opened; CurrentPage is switched first so that InitialLoad skips the base
                    // load while the modal page is current. With none, the reviewer applet is
                    // called at once with DuplicateType.ALL and no group.
                    if (reviewAssignmentColl.Count > 0)       
                    {
                        // cache it on the page
                        this.SaveStateValue(m_GET_LICTYPE_KEY, nLicenseTypeKey);
                        this.SaveStateValue(m_GET_REVIEWTYPE_KEY, nReviewTypeKey);
                        this.SaveStateValue(m_GET_GROUP, "");

                        // Open a new Page with Replace, Concatenate and Continue None options
                        this.SaveStateValue(m_CURRENTPAGE, "HasReviewAssignments.aspx");   
                        this.OpenModalWindow(this.PagePath + "/HasReviewAssignments.aspx", 400, 211, "Assignments Exist");
                    }
                    else
                    {
                        result = CallChildApplet("Welririx.CDR.TradeLicense.GetAssignedReviewersApplet", new EventDelegate(GetAssignedReviewersClosed), nLicenseTypeKey, nReviewTypeKey, GetAssignedReviewersApplet.DuplicateType.ALL);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Redisplays through DisplayNodeGrid, which reads the tree's current ActionNodeId; when
        /// the command came from a review-type node that id is not an AGRP* id, so the blank
        /// control is shown.
        /// </summary>
        public Result GetAssignedReviewersClosed(params object[] val)
        {
            return DisplayNodeGrid();
        }
       
          /// <summary>
        /// Gets the assignments with the option chosen on the Assignments Exist page.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public Result OnCloneTypeSelect(params object[] args)
        {
            // Receives the DuplicateType chosen in the modal as args[0]; a missing argument or
            // CANCEL does nothing. Otherwise it reads the GET state cached before the modal opened
            // and calls the reviewer applet, passing the group only when the cached group is not
            // empty.
            Result result = Result.Success;

            if (args != null && args.Length > 0) 
            {
                GetAssignedReviewersApplet.DuplicateType nCloneType = (GetAssignedReviewersApplet.DuplicateType)args[0];
                if  (nCloneType != GetAssignedReviewersApplet.DuplicateType.CANCEL)  
                {
                    // These values must have been saved by a Get Assignments handler first; a null
                    // state value makes the unboxing cast or ToString throw.
                    int nLicenseTypeKey = (int)this.GetStateValue(m_GET_LICTYPE_KEY);
                    int nReviewTypeKey  = (int)this.GetStateValue(m_GET_REVIEWTYPE_KEY);
                    // An empty group selects the review-type-level copy.
                    string sGroup  = (this.GetStateValue(m_GET_GROUP)).ToString();

                    if (sGroup.Length == 0)
                    {
                        result = CallChildApplet("Welririx.CDR.TradeLicense.GetAssignedReviewersApplet", new EventDelegate(GetAssignedReviewersClosed), nLicenseTypeKey, nReviewTypeKey, nCloneType);
                    }
                    else
                    {
                        result = CallChildApplet("Welririx.CDR.TradeLicense.GetAssignedReviewersApplet", new EventDelegate(GetAssignedReviewersClosed), nLicenseTypeKey, nReviewTypeKey, sGroup, nCloneType);
                    } 
                }
            }
            return result;
        }

        /// <summary>
        /// Each button resets CurrentPage to the tree page before closing the modal, so the
        /// following InitialLoad runs the base load again, and hands its DuplicateType to
        /// OnCloneTypeSelect: REPLACE here, CONCATENTATE and CANCEL below.
        /// </summary>
        public Result OnHasAssignmentsReplaceClick()
        {
            this.SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
            return this.CloseModalView("OnCloneTypeSelect", GetAssignedReviewersApplet.DuplicateType.REPLACE);
        }

        public Result OnHasAssignmentsAddClick() 
        {
            this.SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
            return this.CloseModalView("OnCloneTypeSelect", GetAssignedReviewersApplet.DuplicateType.CONCATENTATE);
        }

        public Result OnHasAssignmentsCancelClick()
        {
            this.SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
            return this.CloseModalView("OnCloneTypeSelect", GetAssignedReviewersApplet.DuplicateType.CANCEL);
         }
        #endregion 

        #region OnGetAssignments: Review Assigments and Clone Review and Assigment 
        /// <summary>
        /// Group-level counterpart of OnReviewTypeGetAssignments for AGRP* nodes. It parses group,
        /// review type and license type from the id, resolves the group to its key and checks for
        /// assignments in that review type and group before choosing between the modal and the
        /// reviewer applet. Any component that cannot be created, or a missing tree state, returns
        /// Success with no action.
        /// </summary>
        public Result OnGetAssignments()
        {
            Result result = Result.Success;

            ITradeLicenseReviewAssignmentCollection reviewAssignmentColl = (ITradeLicenseReviewAssignmentCollection)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignmentCollection", null, this.CurrentUser);
            ITradeLicenseReviewAssignmentGroup reviewAssignmentGroup = (ITradeLicenseReviewAssignmentGroup)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignmentGroup", null, this.CurrentUser);
            TreeSelectionState tState = GetControlValue(m_LICTYPE_TREE_ID) as TreeSelectionState;

            if ((reviewAssignmentColl != null) && (reviewAssignmentGroup != null) && (tState != null))
            {
                int nReviewTypeKey = 0;
                int nLicenseTypeKey = 0;
                string nodeId = tState.ActionNodeId;

                string sGroup = "";

                // Same '*' parse as DisplayNodeGrid: for "AGRP*NORTH*12*7" the group is "NORTH",
                // the review type 12 and the license type 7.
                int nLev1 = nodeId.Substring(5).IndexOf("*") + 5;
                int nLev2 = nodeId.LastIndexOf("*");

                // The following is done by structure.  
                //   The AGRP* is only specified prior to the group ID on the nodeid.  
                // the group ID is after the AGRP* and before the next separator (*)


                // the LicenseType key is after the last separator (*); the ReviewType key is before it
                nLicenseTypeKey =                          Converter.CastToInt(nodeId.Substring(nLev2 + 1));
                nReviewTypeKey = Converter.CastToInt(nodeId.Substring(nLev1 + 1, (nLev2 - nLev1 - 1)));
                sGroup = nodeId.Substring(5, (nLev1 - 5));

                reviewAssignmentGroup.AssignmentGroup = sGroup;
                // The group text is resolved with LoadByID, and the collection is filtered by
                // review type and group key, not license type, and loaded only if that lookup
                // succeeded.
                result = reviewAssignmentGroup.LoadByID();

                if (result.IsSuccess)
                {
                    reviewAssignmentColl.ReviewType = nReviewTypeKey;
                    reviewAssignmentColl.AssignmentGroup = reviewAssignmentGroup.AssignmentGroupKey;
                    result = reviewAssignmentColl.Load();
                }

                if (result.IsSuccess)
                {
                    // The group is cached along with the keys, so after the modal
                    // OnCloneTypeSelect calls the reviewer applet with the group argument; with no
                    // assignments the same call is made at once with DuplicateType.ALL.
                    if (reviewAssignmentColl.Count > 0)       
                    {
                        // cache it on the page
                        this.SaveStateValue(m_GET_LICTYPE_KEY,nLicenseTypeKey);
                        this.SaveStateValue(m_GET_REVIEWTYPE_KEY, nReviewTypeKey);
                        this.SaveStateValue(m_GET_GROUP, sGroup);

                        // Open a new Page with Replace, Concatenate and Continue None options
                        this.SaveStateValue(m_CURRENTPAGE, "HasReviewAssignments.aspx");   
                        this.OpenModalWindow(this.PagePath + "/HasReviewAssignments.aspx", 400, 211, "Assignments Exist");
                    }
                    else
                    {
                        result = CallChildApplet("Welririx.CDR.TradeLicense.GetAssignedReviewersApplet", new EventDelegate(GetAssignedReviewersClosed), 
                                                          nLicenseTypeKey, nReviewTypeKey, sGroup, GetAssignedReviewersApplet.DuplicateType.ALL);
                    }
                }
            }
            return result;    
        }
        #endregion

        #region TradeLicense Processing 
        /// <summary>
        /// Adds a TCAT_&lt;key&gt; node, labeled with the category name, under sNodeId for every
        /// category whose parent is nKey. If the collection cannot be created, a message box is
        /// opened and Success returned; a failed or empty load adds nothing.
        /// </summary>
        private Result AddAppTypeCategoryNodes(int nKey, string sNodeId)
        {        	
            Result result = Result.Success;
            try
            {
                ILicenseTypeCategoryCollection category = (ILicenseTypeCategoryCollection)this.NewComponent("Welririx.CDR.TradeLicense.LicenseTypeCategoryCollection",this.CurrentUser);
                if (category == null)
                {
                    this.OpenMessageBox("Failed to create CaseTypeCategoryCollection component.");
                    return result;
                }                            
                category.ParentCategory = nKey;
                result = category.Load();
                if (result.IsSuccess && !result.IsNoDataFound)
                {                
                    foreach(ILicenseTypeCategory appCat in category)
                    {
                        int nCat = appCat.LicenseTypeCategoryKey;
                        string sName = appCat.CategoryName;
                        TreeNodeWeb nodeCatAppType = new TreeNodeWeb("TCAT_" + nCat.ToString(),sName);
                        nodeCatAppType.IconUrl = m_AppCatImageFile; 
                        Page.AddCommand(new CmdAddTreeNode(m_LICTYPE_TREE_ID, sNodeId, nodeCatAppType, true));  
                        // A category is marked as having no more nodes only when
                        // CategoryHasChildNodes finds neither subcategories nor license types;
                        // otherwise its children are fetched when it is expanded.
                        if (!CategoryHasChildNodes(nCat))
                        {
                            Page.AddCommand(new CmdNoMoreTreeNodes(m_LICTYPE_TREE_ID, "TCAT_" + nCat.ToString()));
                        }                       
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
            return result;
        }
        /// <summary>
        /// At most two lookups: subcategories first, then license types only if none were found. A
        /// failed or empty load, or a component that cannot be created, counts as no children, so
        /// such a category is shown as a leaf.
        /// </summary>
        private bool CategoryHasChildNodes(int nCatKey)
        {
            bool bCatHasChildNodes = false;
            Result result = Result.Success;

            ILicenseTypeCategoryCollection lwCatColl = (ILicenseTypeCategoryCollection)this.NewComponent("Welririx.CDR.TradeLicense.LicenseTypeCategoryCollection", this.CurrentUser);
            if (lwCatColl != null)
            {   
                lwCatColl.ParentCategory = nCatKey;

                result = lwCatColl.Load();
                if (result.IsSuccess && !result.IsNoDataFound)  
                {
                    bCatHasChildNodes = true;
                }                   
            }
                                       
            if (bCatHasChildNodes == false)
            {                           
                ILicenseTypeCollection lwTypeColl = (ILicenseTypeCollection)this.NewComponent("Welririx.CDR.TradeLicense.LicenseTypeCollection", this.CurrentUser);
                if (lwTypeColl != null)
                {   
                    lwTypeColl.LicenseTypeCategory = nCatKey;

                    result = lwTypeColl.Load();
                    if (result.IsSuccess && !result.IsNoDataFound)  
                    {
                        bCatHasChildNodes = true;
                    }                    
                }
            }
            return bCatHasChildNodes;

        }
        /// <summary>
        /// Categories are added before license types under the same parent node; if the category
        /// step fails, the license types are not added.
        /// </summary>
        private Result PopulateAppTypeCategory(int nCatKey, string sNodeID)
        {
            Result result = Result.Success;

            result = AddAppTypeCategoryNodes(nCatKey, sNodeID);
            if (result.IsSuccess)
            {
                result =  AddAppTypeNodes(nCatKey, sNodeID);
            }
            return result;
        }
        /// <summary>
        /// Adds a TYPE_&lt;key&gt; node labeled "&lt;type&gt; - &lt;description&gt;" for every
        /// license type in category nKey, then loads that type's review types and marks the node as
        /// a leaf only when that load succeeds and reports no data. Because result is reassigned
        /// inside the loop, the method returns the last review-type load result whenever any type
        /// exists.
        /// </summary>
        private Result AddAppTypeNodes(int nKey, string sNodeId)
        {
        	                 
			Result result = Result.Success;
            try
            {
                ILicenseTypeCollection appTypes = (ILicenseTypeCollection)this.NewComponent("Welririx.CDR.TradeLicense.LicenseTypeCollection", this.CurrentUser);
                if (appTypes == null)
                {
                    this.OpenMessageBox("Failed to create CaseTypeCollection component.");
                    return result;
                }                            
                appTypes.LicenseTypeCategory = nKey;
                result = appTypes.Load();
                if (result.IsSuccess && !result.IsNoDataFound)
                {                                                                                                
                    foreach(ILicenseType appType in appTypes)
                    {
                        string sName = appType.LicenseType;
                        int nType = appType.LicenseTypeKey;
                        TreeNodeWeb node = new TreeNodeWeb("TYPE_" + nType, (sName + " - " + appType.Description));
                        node.IconUrl = m_AppTypeImageFile;
                        Page.AddCommand(new CmdAddTreeNode(m_LICTYPE_TREE_ID, sNodeId, node, true));  

                        IReviewTypeCollection reviewTypes = (IReviewTypeCollection)this.NewComponent("Welririx.CDR.TradeLicense.ReviewTypeCollection", this.CurrentUser);
                        if (reviewTypes != null)
                        {
                            reviewTypes.LicenseType = nType;
                            result = reviewTypes.Load();
                            if(result.IsSuccess && result.IsNoDataFound)
                            {
                                Page.AddCommand(new CmdNoMoreTreeNodes(m_LICTYPE_TREE_ID, "TYPE_" + nType));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
			return result;
        }

        /// <summary>
        /// Strips the TYPE_ prefix ("TYPE_7" gives 7), confirms that the license type loads by that
        /// key, and only then adds its review-type nodes; a type that does not load adds nothing.
        /// </summary>
        private Result PopulateAppType(string sNodeId)
        {
        	                
			Result result = Result.Success;
            try
            {
                // Remove TYPE_ from sNodeId   
                string sKey = sNodeId.Substring(5, (sNodeId.Length - 5));                 
                int nTypeKey = Converter.CastToInt(sKey);

                ILicenseType appType = (ILicenseType)this.NewComponent("Welririx.CDR.TradeLicense.LicenseType", this.CurrentUser);
                if (appType != null)
                {
                    appType.LicenseTypeKey = nTypeKey;   
                    result = appType.LoadByKey();          
                    if (result.IsSuccess && !result.IsNoDataFound)                                
                    {
                        result = AddReviewTypeNode(nTypeKey, sNodeId);
                    }  
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
			return result;
        }
        /// <summary>
        /// Adds one node per review type of the license type, with id
        /// REVW_&lt;reviewKey&gt;_&lt;licKey&gt;; review 12 under license 7 becomes "REVW_12_7",
        /// the form OnReviewTypeGetAssignments and AddAssignmentGroupNode parse back. Carrying the
        /// license key in the id lets those handlers recover both keys from the node alone.
        /// </summary>
        private Result AddReviewTypeNode(int nLicTypeKey, string sNodeId)
        {          	            
            Result result = Result.Success;            
            try
            {    
                IReviewTypeCollection reviewTypes = (IReviewTypeCollection)this.NewComponent("Welririx.CDR.TradeLicense.ReviewTypeCollection", this.CurrentUser);
                if (reviewTypes != null)
                {
                    reviewTypes.LicenseType = nLicTypeKey;
                    result = reviewTypes.Load();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {  
                        int nReviewTypeKey;
                        string sCode;
                        string sDesc;
                        string reviewTypeNodeId;
                        TreeNodeWeb wNode;

                        foreach (IReviewType reviewType in reviewTypes)
                        {
                            nReviewTypeKey = reviewType.ReviewTypeKey;
                            reviewTypeNodeId = "REVW_" + nReviewTypeKey.ToString() + "_" + nLicTypeKey.ToString();
                            sCode = reviewType.Code;
                            sDesc = reviewType.Description;

                            wNode = new TreeNodeWeb(reviewTypeNodeId, (sCode + " - " + sDesc));
                            wNode.IconUrl = m_ReviewImageFile;

                            // The visible of the command is determined by the Form Instance Security 
                            if (this.CurrentUser.HasAccess(3761) && (this.CurrentUser.HasAccess(3763)))    
                            {   
                                wNode.ContextMenu.Add(new MenuCommand("Get Assignments", "OnReviewTypeGetAssignments"));
                            }

                            Page.AddCommand(new CmdAddTreeNode(m_LICTYPE_TREE_ID, sNodeId, wNode, true));                         
                        }                            
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }
			return result;
        }

        /// <summary>
        /// Lists the assignment groups under a review-type node. No filter is set on the group
        /// collection here, so the same currently active groups appear under every review type;
        /// each group node gets an id carrying the review and license keys taken from the parent
        /// id.
        /// </summary>
        private Result AddAssignmentGroupNode(string sReviewTypeNodeId)
        {   
        	                
			Result result = Result.Success;
            try
            {   
                ITradeLicenseReviewAssignmentGroupCollection groupColl = (ITradeLicenseReviewAssignmentGroupCollection)this.NewComponent("Welririx.CDR.TradeLicense.TradeLicenseReviewAssignmentGroupCollection", this.CurrentUser);
                if (groupColl != null)
                {   
                    result = groupColl.Load();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {  
                        // DateTime.Now is read once before the loop, so every group is compared
                        // against the same instant.
                        DateTime defFromDate = DateTime.MinValue;
                        DateTime defToDate   = DateTime.Now;
                        
                        DateTime dtEffDate;
                        DateTime dtExpDate;

                        string sAssignmentGroup;

                        // For "REVW_12_7", nLev1 is 4 and nLev2 is 7, so rId = Substring(5, 7 - 4
                        // - 1) = "12" and tId = "7"; for REVW_ ids the first '_' is always at
                        // index 4.
                        int nLev1 = sReviewTypeNodeId.IndexOf("_");
                        int nLev2 =  sReviewTypeNodeId.LastIndexOf("_");

                        // The review type node id is REVW_<ReviewTypeKey>_<LicTypeKey>
                        // the LicTypeKey is after last seperator (_)
                        // the ReviewTypeKey key is after "REVW_" & before underscore (_)
                        string rId =  sReviewTypeNodeId.Substring(5, nLev2 - nLev1 - 1);
                        string tId = sReviewTypeNodeId.Substring(nLev2 + 1);

                        foreach(ITradeLicenseReviewAssignmentGroup group in groupColl)
                        {
                            dtEffDate = group.EffectiveDate;
                            dtExpDate = group.ExpireDate;
                             
                            // A date equal to DateTime.MinValue counts as unset. A group is shown
                            // only when it has taken effect (effective date unset or not after
                            // now) and has not yet expired (expire date unset or strictly after
                            // now).
                            if ((dtEffDate.CompareTo(defFromDate) == 0 || dtEffDate.CompareTo(defToDate) <= 0)
                                && (dtExpDate.CompareTo(defFromDate) == 0 || dtExpDate.CompareTo(defToDate) > 0) )
                            {                                        
                                sAssignmentGroup = group.AssignmentGroup;

                                // Builds "AGRP*<group>*<review>*<license>", for example
                                // "AGRP*NORTH*12*7", the form DisplayNodeGrid and OnGetAssignments
                                // parse back.
                                string sNodeId = "AGRP*" + sAssignmentGroup + "*" + rId  + "*" + tId;  
                                TreeNodeWeb wNode = new TreeNodeWeb(sNodeId, sAssignmentGroup);
                                wNode.IconUrl = m_AssignmentGroupImageFile;
                               
                                // The visible of the command is determined by the Form Instance Security 
                                if (this.CurrentUser.HasAccess(3761)
                                     && (this.CurrentUser.HasAccess(3763)))    
                                {   
                                    wNode.ContextMenu.Add(new MenuCommand("Get Assignments", "OnGetAssignments"));
                                }

                                // The group node goes under the review-type node and is
                                // immediately marked as having no more nodes, so it is shown
                                // without children.
                                Page.AddCommand(new CmdAddTreeNode(m_LICTYPE_TREE_ID, sReviewTypeNodeId, wNode, true));                         
                                Page.AddCommand(new CmdNoMoreTreeNodes(m_LICTYPE_TREE_ID, sNodeId));
                           }                      
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.OpenErrorBox(exc);
            }

			return result;
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Same suffix search as GetGridName: returns the first ControlValues key that ends with
        /// sName, or an empty string, which SaveAssignment treats as no grid found.
        /// </summary>
        private string GetControlName(string sName)
        {	
            string sGrid = "";
            string sControl = "";

            IDictionaryEnumerator itr = VContext.ControlValues.GetEnumerator(); 
            if (itr != null)
            {
                while (itr.MoveNext())
                {   
                    sControl = itr.Key.ToString();           
                    if (sControl.EndsWith(sName))
                    {		                    		                       		
                        sGrid = sControl;
                        break;
                    }
                }
            }	
            return sGrid;
        }	
        #endregion
    }
}
