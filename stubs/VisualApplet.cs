// Stand-in of the application's applet base (Welririx.UI.Web): only the members that the applets
// call. What an applet asks of the page is done and shown by the console host.
using System;
using System.Collections;
using System.IO;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public class VisualContext
    {
        internal VisualContext(string instanceId, Hashtable session)
        {
            InstanceId = instanceId;
            Session = session;
        }

        public string InstanceId { get; }
        /// <summary>The file name of the page loaded last.</summary>
        public string Page { get; internal set; }
        /// <summary>Control values by key; a control inside a view container has the key container_id.</summary>
        public IDictionary ControlValues { get; } = new Hashtable();
        public IDictionary Session { get; }
        /// <summary>The grid cell (grid key!column) that a lookup came from.</summary>
        public string SourceID { get; internal set; }
    }

    public abstract class PageCommand
    {
    }

    /// <summary>Removes the children of a tree node.</summary>
    public class CmdResetNode : PageCommand
    {
        public CmdResetNode(string treeId, string nodeId)
        {
            TreeId = treeId;
            NodeId = nodeId;
        }

        public string TreeId { get; }
        public string NodeId { get; }
        public override string ToString() => "tree " + TreeId + ": reset " + NodeId;
    }

    public class CmdAddTreeNode : PageCommand
    {
        public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node, bool expandable)
        {
            TreeId = treeId;
            ParentId = parentId;
            Node = node;
            Expandable = expandable;
        }

        public string TreeId { get; }
        public string ParentId { get; }
        public TreeNodeWeb Node { get; }
        public bool Expandable { get; }

        public override string ToString()
        {
            string menu = Node.ContextMenu.Count == 0 ? "" : " menu: " + string.Join(", ", Node.ContextMenu.ConvertAll(m => m.Text));
            return "tree " + TreeId + ": add " + Node.ID + " \"" + Node.Text + "\" under " + ParentId + " [" + Node.IconUrl + "]" + (Expandable ? "" : " leaf") + menu;
        }
    }

    /// <summary>Marks a tree node as a leaf: it offers no expand control.</summary>
    public class CmdNoMoreTreeNodes : PageCommand
    {
        public CmdNoMoreTreeNodes(string treeId, string nodeId)
        {
            TreeId = treeId;
            NodeId = nodeId;
        }

        public string TreeId { get; }
        public string NodeId { get; }
        public override string ToString() => "tree " + TreeId + ": leaf " + NodeId;
    }

    /// <summary>Shows another view (.ascx) in a view container.</summary>
    public class CmdSwapView : PageCommand
    {
        public CmdSwapView(string containerId, string src)
        {
            ContainerId = containerId;
            Src = src;
        }

        public string ContainerId { get; }
        public string Src { get; }
        public override string ToString() => "view " + ContainerId + ": " + Path.GetFileName(Src);
    }

    public class Page
    {
        private readonly VisualApplet m_Applet;

        internal Page(VisualApplet applet)
        {
            m_Applet = applet;
        }

        public void AddCommand(PageCommand command)
        {
            m_Applet.Host.Apply(m_Applet, command);
        }
    }

    /// <summary>
    /// An applet: created by the host, shown in its pages, and called back on each event of the page.
    /// </summary>
    public abstract class VisualApplet
    {
        private readonly Hashtable m_State = new Hashtable();

        protected VisualApplet()
        {
            Page = new Page(this);
        }

        internal ConsoleHost Host { get; set; }
        internal EventDelegate Callback { get; set; }
        internal int StateCount => m_State.Count;

        protected internal abstract string PageUrl { get; }
        /// <summary>The folder of the applet's views.</summary>
        protected string PagePath => Path.GetDirectoryName(GetType().Assembly.Location);
        protected internal VisualContext VContext { get; internal set; }
        protected Page Page { get; }
        protected internal User CurrentUser { get; internal set; }
        protected internal ComponentList CompList { get; } = new ComponentList();
        /// <summary>The arguments that the parent handed to CallChildApplet.</summary>
        protected internal object[] Arguments { get; internal set; }

        protected internal virtual Result SetDefaultValues() => Result.Success;

        protected internal virtual void CleanUpStateSettings()
        {
            CompList.Clear();
        }

        public virtual Result InitView() => SetViewPage(PageUrl);

        /// <summary>Loads the applet's own page (PageUrl) afresh: its trees, views and grids as the view sets them.</summary>
        protected internal virtual Result InitialLoad() => Host.Reload(this);

        protected void SaveStateValue(string key, object value) => m_State[key] = value;
        protected object GetStateValue(string key) => m_State[key];
        protected void ClearStateValue(string key) => m_State.Remove(key);

        protected object GetControlValue(string key) => VContext.ControlValues[key];
        protected Result SetControlValue(string path, object value) => Host.SetControlValue(this, path, Converter.CastToString(value));

        protected Result SetViewPage(string url) => Host.OpenPage(this, url, null);

        protected Result SwapView(string containerId, string src)
        {
            return SwapView(containerId, src, out CmdSwapView _);
        }

        protected Result SwapView(string containerId, string src, out CmdSwapView command)
        {
            command = new CmdSwapView(containerId, src);
            return Host.Apply(this, command);
        }

        protected Result CloseView(params object[] results) => Host.Close(this, results);

        protected Result OpenModalWindow(string url, int width, int height, string title) => Host.OpenPage(this, url, title);

        protected Result CloseModalView(string method, params object[] args) => Host.CloseModal(this, method, args);

        protected Result CallChildApplet(string typeName, EventDelegate callback, params object[] args)
        {
            var child = (VisualApplet)ServerApplication.NewComponent(typeName, VContext, CurrentUser);
            return Host.Open(child, callback, args);
        }

        protected object NewComponent(string typeName, User user) => ServerApplication.NewComponent(typeName, VContext, user);

        protected void OpenErrorBox(Exception exc) => Host.Print("error: " + exc.Message);
        protected void OpenMessageBox(string message) => Host.Print("message: " + message);
        protected void SetValidationMessage(string path, string message) => Host.Print("validation " + path + ": " + message);

        protected internal virtual Result AddGridRows(GridState grid, string comp) => AddGridRows(grid);
        protected internal virtual Result AddGridRows(GridState grid) => Result.Success;
        protected internal virtual Result UpdateGridRows(GridState grid, string comp) => UpdateGridRows(grid);
        protected internal virtual Result UpdateGridRows(GridState grid) => Result.Success;
        protected internal virtual Result DeleteGridRows(GridState grid, string comp) => DeleteGridRows(grid);
        protected internal virtual Result DeleteGridRows(GridState grid) => Result.Success;
    }
}
