// Stand-in of the application's web host: runs applets from the console. It reads the wx: controls of
// the views that the applets name, takes typed commands as the page's events, and prints what the
// applets do and every grid shown. See README for the commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public class ConsoleHost
    {
        private readonly TextWriter m_Output;
        private readonly User m_User;
        private readonly Hashtable m_Session = new Hashtable();
        // The pages open, the one on top last.
        private readonly List<Screen> m_Screens = new List<Screen>();
        private VisualApplet m_First;
        private int m_Instances;
        private bool m_Running;

        private class Control
        {
            public string Kind;
            public string Key;
            public Dictionary<string, string> Attr;
            public object State;
            public List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();
            public List<Control> Children = new List<Control>();
            public Dictionary<string, (TreeNodeWeb Node, string Parent)> Nodes = new Dictionary<string, (TreeNodeWeb, string)>();
        }

        private class Screen
        {
            public VisualApplet Applet;
            public string Path;
            public string Title;
            public List<Control> Controls;
        }

        public ConsoleHost(TextWriter output, User user)
        {
            m_Output = output;
            m_User = user;
        }

        /// <summary>Opens the applet, then runs the commands read until quit, the end of input or its close.</summary>
        public void Run(string appletTypeName, TextReader input)
        {
            m_Running = true;
            Do(() => Open((VisualApplet)ServerApplication.NewComponent(appletTypeName, null, m_User), null, null));
            string line;
            while (m_Running && m_Screens.Count > 0 && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Print("> " + line.Trim());
                    Do(() => Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
                }
            }
        }

        private void Do(Func<Result> action)
        {
            try
            {
                Result result = action();
                if (!result.IsSuccess)
                {
                    Print("error: " + result.Message);
                }
            }
            catch (Exception exc)
            {
                Print("error: " + (exc is TargetInvocationException ? exc.InnerException : exc).Message);
            }
            if (m_Running && m_Screens.Count > 0)
            {
                ShowGrids(m_Screens.Last());
            }
        }

        private Result Execute(string[] words)
        {
            Screen top = m_Screens.Last();
            VisualApplet applet = top.Applet;
            string name = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "expand":
                case "select":
                case "menu":
                    Control tree = All(top.Controls).FirstOrDefault(c => c.Kind == "Tree");
                    if (tree == null || !tree.Nodes.TryGetValue(name, out var node))
                    {
                        return Result.Failure("No tree node " + name);
                    }
                    ((TreeSelectionState)tree.State).ActionNodeId = name;
                    if (words[0] != "menu")
                    {
                        return Call(applet, tree.Attr[words[0] == "expand" ? "OnExpand" : "OnSelect"]);
                    }
                    string text = string.Join(" ", words.Skip(2));
                    MenuCommand command = node.Node.ContextMenu.Find(m => m.Text == text);
                    return command == null ? Result.Failure("No menu " + text + " on " + name) : Call(applet, command.Method);
                case "click":
                    Control button = All(top.Controls).FirstOrDefault(c => c.Kind == "Button" && Is(c, name));
                    return button == null ? Result.Failure("No button " + name) : Call(applet, button.Attr["OnClick"]);
                case "quit":
                    m_Running = false;
                    return Result.Success;
            }

            Control grid = All(top.Controls).FirstOrDefault(c => c.Kind == "Grid" && Is(c, name));
            if (grid == null || words.Length < 3)
            {
                return Result.Failure(grid == null ? "No grid " + name : "Usage: see README");
            }
            GridState state = (GridState)grid.State;
            state.AddedRows.Clear();
            state.UpdatedRows.Clear();
            state.DeletedKeys.Clear();
            string comp = grid.Attr["Component"];
            object shown = Rows(applet, grid).FirstOrDefault(r => Field(r, grid.Attr["KeyField"]) == words[2]);
            switch (words[0])
            {
                case "add":
                    state.AddedRows.Add(Row(grid, null, words.Skip(2)));
                    return applet.AddGridRows(state, comp);
                case "update":
                case "pick":
                    if (shown == null)
                    {
                        return Result.Failure("No row " + words[2] + " in " + name);
                    }
                    if (words[0] == "pick")
                    {
                        state.SelectedKey = words[2];
                        return grid.Attr.TryGetValue("OnSelect", out string onSelect) ? Call(applet, onSelect) : Result.Success;
                    }
                    state.UpdatedRows.Add(Row(grid, shown, words.Skip(3)));
                    return applet.UpdateGridRows(state, comp);
                case "delete":
                    state.DeletedKeys.Add(words[2]);
                    return applet.DeleteGridRows(state, comp);
                case "lookup":
                    var column = grid.Items.FirstOrDefault(c => c["id"] == words[2] && c.ContainsKey("OnLookup"));
                    if (column == null)
                    {
                        return Result.Failure("No lookup on " + words[2]);
                    }
                    applet.VContext.SourceID = grid.Key + "!" + words[2];
                    return Call(applet, column["OnLookup"]);
            }
            return Result.Failure("Unknown command " + words[0]);
        }

        /// <summary>One submitted row: the shown row's cells, then looked-up values, then the typed COL=VALUE ones.</summary>
        private static GridState.GridRow Row(Control grid, object shown, IEnumerable<string> typed)
        {
            var values = typed.Select(t => t.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            var row = new GridState.GridRow();
            foreach (var column in grid.Items)
            {
                string id = column["id"];
                string value = shown == null ? "" : Field(shown, column["Field"]);
                value = ((GridState)grid.State).LookedUp.GetValueOrDefault(id, value);
                row.Cells.Add(new GridState.GridCell(new GridColumn(id, column["DisplayName"]), values.GetValueOrDefault(id, value)));
            }
            return row;
        }

        private static IEnumerable<object> Rows(VisualApplet applet, Control grid)
        {
            return (applet.CompList.GetByID(grid.Attr["Component"]) as IEnumerable ?? Array.Empty<object>()).Cast<object>();
        }

        /// <summary>The value at a property path such as Reviewer.EmployeeID.</summary>
        private static string Field(object row, string path)
        {
            foreach (string part in path.Split('.'))
            {
                row = row?.GetType().GetProperty(part)?.GetValue(row);
            }
            return Converter.CastToString(row);
        }

        private void ShowGrids(Screen screen)
        {
            foreach (Control grid in All(screen.Controls).Where(c => c.Kind == "Grid"))
            {
                Print("grid " + grid.Key + " (" + grid.Attr["Component"] + "): " + string.Join(" | ", grid.Items.Select(c => c["DisplayName"])));
                foreach (object row in Rows(screen.Applet, grid))
                {
                    Print("  " + string.Join(" | ", grid.Items.Select(c => Field(row, c["Field"]))));
                }
                foreach (var cell in ((GridState)grid.State).LookedUp)
                {
                    Print("  looked up " + cell.Key + " = " + cell.Value);
                }
            }
        }

        private static Result Call(VisualApplet applet, string method, object[] args = null)
        {
            MethodInfo info = applet.GetType().GetMethod(method);
            if (info == null)
            {
                return Result.Failure("No method " + method + " in " + applet.GetType().Name);
            }
            return (Result)info.Invoke(applet, info.GetParameters().Length == 0 ? null : new object[] { args ?? Array.Empty<object>() });
        }

        internal void Print(string line) => m_Output.WriteLine(line);

        internal Result Open(VisualApplet applet, EventDelegate callback, object[] args)
        {
            applet.Host = this;
            applet.Callback = callback;
            applet.Arguments = args ?? Array.Empty<object>();
            applet.CurrentUser = m_User;
            applet.VContext = new VisualContext(applet.GetType().Name + "_" + ++m_Instances, m_Session);
            m_First ??= applet;
            Result result = applet.SetDefaultValues();
            Print("applet " + applet.GetType().Name + " opened; components: " + string.Join(", ", applet.CompList.IDs));
            return result.IsSuccess ? applet.InitView() : result;
        }

        /// <summary>CleanUpStateSettings, then back to the parent's callback; the first applet's close ends the run.</summary>
        internal Result Close(VisualApplet applet, object[] results)
        {
            applet.CleanUpStateSettings();
            m_Screens.RemoveAll(s => s.Applet == applet);
            Print("applet " + applet.GetType().Name + " closed; state values left: " + applet.StateCount);
            if (applet == m_First)
            {
                m_Running = false;
                return Result.Success;
            }
            return applet.Callback == null ? Result.Success : applet.Callback(results);
        }

        /// <summary>Opens a page of the applet on top; a title makes it a modal page.</summary>
        internal Result OpenPage(VisualApplet applet, string url, string title)
        {
            if (!File.Exists(url))
            {
                return Result.Failure("No view " + Path.GetFileName(url));
            }
            var screen = new Screen { Applet = applet, Path = Path.GetFullPath(url), Title = title };
            screen.Controls = Parse(applet, url, "");
            m_Screens.Add(screen);
            Print("page " + Path.GetFileName(url) + " opened" + (title == null ? "" : " (modal \"" + title + "\")"));
            foreach (Control c in All(screen.Controls))
            {
                string text = c.Kind == "View" ? Path.GetFileName(c.Attr["Src"]) : c.Attr.GetValueOrDefault("Text");
                Print(c.Kind.ToLowerInvariant() + " " + c.Key + (text == null ? "" : ": " + text));
                foreach (var n in c.Nodes.Values)
                {
                    Print("  node " + n.Node.ID + " \"" + n.Node.Text + "\"");
                }
            }
            applet.VContext.Page = Path.GetFileName(url);
            return applet.InitialLoad();
        }

        internal Result CloseModal(VisualApplet applet, string method, object[] args)
        {
            Screen modal = m_Screens.LastOrDefault(s => s.Applet == applet && s.Title != null);
            if (modal == null)
            {
                return Result.Failure("No modal page is open");
            }
            m_Screens.Remove(modal);
            Print("page " + Path.GetFileName(modal.Path) + " closed");
            return Call(applet, method, args);
        }

        /// <summary>The base InitialLoad: the applet's own page gets its controls afresh from its view.</summary>
        internal Result Reload(VisualApplet applet)
        {
            Screen screen = m_Screens.FirstOrDefault(s => s.Applet == applet && s.Path == Path.GetFullPath(applet.PageUrl));
            if (screen != null)
            {
                Forget(applet, screen.Controls);
                screen.Controls = Parse(applet, screen.Path, "");
                Print("page " + Path.GetFileName(screen.Path) + " loaded");
            }
            return Result.Success;
        }

        internal Result SetControlValue(VisualApplet applet, string path, string value)
        {
            string[] parts = path.Split('!', 2);
            Control control = Find(applet, parts[0]);
            if (parts.Length == 2 && control?.State is GridState grid)
            {
                grid.LookedUp[parts[1]] = value;
            }
            else
            {
                applet.VContext.ControlValues[path] = value;
            }
            Print("value " + path + " = " + value);
            return Result.Success;
        }

        internal Result Apply(VisualApplet applet, PageCommand command)
        {
            switch (command)
            {
                case CmdSwapView swap:
                    Control view = Find(applet, swap.ContainerId);
                    if (view == null || !File.Exists(swap.Src))
                    {
                        return Result.Failure(view == null ? "No view container " + swap.ContainerId : "No view " + Path.GetFileName(swap.Src));
                    }
                    Forget(applet, view.Children);
                    view.Children = Parse(applet, swap.Src, view.Key + "_");
                    break;
                case CmdResetNode reset:
                    RemoveChildren(Find(applet, reset.TreeId).Nodes, reset.NodeId);
                    break;
                case CmdAddTreeNode add:
                    Find(applet, add.TreeId).Nodes[add.Node.ID] = (add.Node, add.ParentId);
                    break;
            }
            Print(command.ToString());
            return Result.Success;
        }

        private static void RemoveChildren(Dictionary<string, (TreeNodeWeb Node, string Parent)> nodes, string nodeId)
        {
            foreach (string child in nodes.Where(n => n.Value.Parent == nodeId).Select(n => n.Key).ToList())
            {
                nodes.Remove(child);
                RemoveChildren(nodes, child);
            }
        }

        /// <summary>Reads the wx: controls of a view; those of a view container's view get the key container_id.</summary>
        private static List<Control> Parse(VisualApplet applet, string path, string prefix)
        {
            var controls = new List<Control>();
            foreach (Match m in Regex.Matches(File.ReadAllText(path), @"<wx:(\w+)([^>]*?)/?>"))
            {
                var attr = Regex.Matches(m.Groups[2].Value, @"(\w+)=""([^""]*)""").ToDictionary(a => a.Groups[1].Value, a => a.Groups[2].Value);
                string kind = m.Groups[1].Value;
                if (kind == "Column" || kind == "TreeNode")
                {
                    controls.Last().Items.Add(attr);
                    continue;
                }
                controls.Add(new Control { Kind = kind, Key = prefix + attr["id"], Attr = attr });
            }
            foreach (Control c in controls)
            {
                switch (c.Kind)
                {
                    case "Tree":
                        c.State = new TreeSelectionState();
                        c.Items.ForEach(n => c.Nodes[n["id"]] = (new TreeNodeWeb(n["id"], n.GetValueOrDefault("Text")), ""));
                        break;
                    case "Grid":
                        c.State = new GridState();
                        break;
                    case "View":
                        c.Children = Parse(applet, Path.Combine(Path.GetDirectoryName(path), c.Attr["Src"]), c.Key + "_");
                        break;
                }
                if (c.State != null)
                {
                    applet.VContext.ControlValues[c.Key] = c.State;
                }
            }
            return controls;
        }

        private static void Forget(VisualApplet applet, List<Control> controls)
        {
            foreach (Control c in All(controls))
            {
                applet.VContext.ControlValues.Remove(c.Key);
            }
        }

        private Control Find(VisualApplet applet, string name)
        {
            return m_Screens.Where(s => s.Applet == applet).SelectMany(s => All(s.Controls)).LastOrDefault(c => Is(c, name));
        }

        private static bool Is(Control control, string name) => control.Key == name || control.Attr["id"] == name;

        private static IEnumerable<Control> All(List<Control> controls)
        {
            foreach (Control c in controls)
            {
                yield return c;
                foreach (Control child in All(c.Children))
                {
                    yield return child;
                }
            }
        }
    }
}
