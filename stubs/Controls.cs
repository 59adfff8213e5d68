// Stand-in of the application's web controls and events (Welririx.UI.Web.Controls,
// Welririx.UI.Web.Events): only the members that the applets call.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welririx.Core;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web.Controls
{
    /// <summary>The value of a tree: the node that the last action was on.</summary>
    public class TreeSelectionState
    {
        public string ActionNodeId { get; set; }
    }

    public class TreeNodeWeb
    {
        public TreeNodeWeb(string id, string text)
        {
            ID = id;
            Text = text;
        }

        public string ID { get; }
        public string Text { get; }
        public string IconUrl { get; set; }
        public List<MenuCommand> ContextMenu { get; } = new List<MenuCommand>();
    }

    /// <summary>A context menu entry: its text and the applet method that it calls.</summary>
    public class MenuCommand
    {
        public MenuCommand(string text, string method)
        {
            Text = text;
            Method = method;
        }

        public string Text { get; }
        public string Method { get; }
    }

    public class GridColumn
    {
        public GridColumn(string id, string displayName)
        {
            ID = id;
            DisplayName = displayName;
        }

        public string ID { get; }
        public string DisplayName { get; }
    }

    /// <summary>The value of a grid: the rows of one submit, the chosen key, and looked-up cells.</summary>
    public class GridState
    {
        public List<GridRow> AddedRows { get; } = new List<GridRow>();
        public List<GridRow> UpdatedRows { get; } = new List<GridRow>();
        public ArrayList DeletedKeys { get; } = new ArrayList();
        public object SelectedKey { get; set; }

        /// <summary>Values put into cells by SetControlValue, for the next submit.</summary>
        internal Dictionary<string, string> LookedUp { get; } = new Dictionary<string, string>();

        /// <summary>Redraws the grid from its component: cell edits not yet saved are dropped.</summary>
        public void Refresh(bool rebind)
        {
            LookedUp.Clear();
        }

        public class GridCell
        {
            public GridCell(GridColumn column, object value)
            {
                Column = column;
                Value = value;
            }

            public GridColumn Column { get; }
            public object Value { get; }
        }

        /// <summary>Cells by column ID and in column order.</summary>
        public class GridCells : KeyedCollection<string, GridCell>
        {
            protected override string GetKeyForItem(GridCell cell) => cell.Column.ID;
        }

        public class GridRow
        {
            public GridCells Cells { get; } = new GridCells();
        }
    }
}
