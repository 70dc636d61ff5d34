using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Lanralin;
using Solvelin.Ace.UI;
using Solvelin.Ace.Util;

namespace Solvelin.Ace
{
    /// <summary>
    /// Builds menus from the menu files of the program folder: Menus/&lt;file&gt;.xml holds
    /// &lt;menus&gt;&lt;menu component="..."&gt; with nested &lt;item&gt; and &lt;separator/&gt; elements.
    /// An item's attributes: text, name, image (an image name for ImageLoader), command ("cmd" or
    /// "cmd(parm)", kept in the item's Tag), enabled, checked and available (expressions, see
    /// TryEvalBoolProperty) and call (a method of the target object, "Name" or "Name(arg)", whose
    /// list - an AocAttribsList of dictionaries with these same keys plus "items", or an
    /// AocMenuInfoList - is added to the item's sub-items). ShowMenu takes the file named after
    /// the object's class, or after its nearest base class that has the component.
    /// </summary>
    public class LanralinMenuManager
    {
        public delegate void MenuClickDelegate(string component, string cmd, string parm);

        #region Fields

        private const BindingFlags MemberFlags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static |
                                                 BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly LanralinMenuManager m_Instance = new LanralinMenuManager();
        private ContextMenuStrip m_ContextMenu;

        #endregion

        protected LanralinMenuManager()
        {
        }

        #region Properties

        public static LanralinMenuManager Instance
        {
            get { return m_Instance; }
        }

        /// <summary>The draw style of menu items.</summary>
        public DrawStyle DrawStyle
        {
            get { return IxnelixGui.Application.GetMenuDrawStyle(""); }
        }

        #endregion

        #region Public Methods

        public ToolStripRenderer CreateMenuRenderer()
        {
            IApplication app = IxnelixGui.Application;
            return new MenuToolStripRenderer(app.GetMenuDrawStyle("Checked"), app.GetMenuDrawStyle("Selected"),
                app.GetMenuDrawStyle(""), app.GetMenuDrawStyle("Border"));
        }

        /// <summary>The items of menuFile's component for obj, without click handling.</summary>
        public ContextMenuStrip GetObjectMenus(object obj, string menuFile, string component)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            Fill(menu, obj, FindMenu(menuFile, component), component, null);
            return menu;
        }

        /// <summary>Shows obj's menu at a point of obj (a control) or of the screen.</summary>
        public void ShowMenu(object obj, string component, Point at, MenuClickDelegate callback)
        {
            ShowMenu(obj as Control, obj, component, at, callback);
        }

        /// <summary>
        /// Shows obj's menu at a point of c (of the screen when c is null); a click on an item with
        /// the command "cmd(parm)" calls callback(component, cmd, parm).
        /// </summary>
        public void ShowMenu(Control c, object obj, string component, Point at, MenuClickDelegate callback)
        {
            XmlElement definition = null;
            for (Type t = obj.GetType(); t != null && definition == null; t = t.BaseType)
            {
                definition = FindMenu(t.Name, component);
            }
            if (m_ContextMenu == null)
            {
                m_ContextMenu = new ContextMenuStrip();
            }
            m_ContextMenu.Items.Clear();
            Fill(m_ContextMenu, obj, definition, component, callback);
            if (m_ContextMenu.Items.Count == 0)
            {
                return;
            }
            if (c != null)
            {
                m_ContextMenu.Show(c, at);
            }
            else
            {
                m_ContextMenu.Show(at);
            }
        }

        /// <summary>
        /// Evaluates expression against obj: "true"/"false", or the name of a bool property, field
        /// or parameterless method of obj (private ones too), optionally preceded by "!". Other
        /// expressions go to obj's GetProperty(string) method, if it has one. False when the
        /// expression gives no bool; value is then left as it is.
        /// </summary>
        public static bool TryEvalBoolProperty(object obj, string expression, ref bool value)
        {
            if (obj == null || string.IsNullOrEmpty(expression))
            {
                return false;
            }
            string text = expression.Trim();
            bool negate = text.StartsWith("!");
            if (negate)
            {
                text = text.Substring(1).Trim();
            }
            object result;
            bool b;
            if (bool.TryParse(text, out b))
            {
                result = b;
            }
            else if (!TryResolve(obj, text, out result) && !TryResolve(obj, "GetProperty(" + text + ")", out result))
            {
                return false;
            }
            if (!(result is bool))
            {
                return false;
            }
            value = (bool)result != negate;
            return true;
        }

        #endregion

        #region Building

        private static XmlElement FindMenu(string menuFile, string component)
        {
            string path = Path.Combine(Path.Combine(AceFile.Instance.RunDir, "Menus"), menuFile + ".xml");
            if (!File.Exists(path))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.SelectSingleNode("/menus/menu[@component='" + component + "']") as XmlElement;
        }

        private void Fill(ContextMenuStrip menu, object obj, XmlElement definition, string component, MenuClickDelegate callback)
        {
            DrawStyle ds = DrawStyle;
            menu.RightToLeft = RightToLeft.Yes;
            menu.Renderer = CreateMenuRenderer();
            menu.Font = ds.Font;
            menu.ForeColor = ds.ForeColor;
            if (definition != null)
            {
                AddItems(menu.Items, obj, ReadItems(definition), component, callback);
            }
        }

        /// <summary>The item elements under parent as dictionaries (the keys of a dynamic list).</summary>
        private static List<object> ReadItems(XmlElement parent)
        {
            List<object> items = new List<object>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e == null)
                {
                    continue;
                }
                Dictionary<string, object> d = new Dictionary<string, object>();
                foreach (XmlAttribute a in e.Attributes)
                {
                    d[a.Name] = a.Value;
                }
                if (e.Name == "separator")
                {
                    d["text"] = "-";
                }
                List<object> children = ReadItems(e);
                if (children.Count > 0)
                {
                    d["items"] = children;
                }
                items.Add(d);
            }
            return items;
        }

        private static void AddItems(ToolStripItemCollection target, object obj, IEnumerable items, string component, MenuClickDelegate callback)
        {
            foreach (object entry in items)
            {
                Aoc.AocMenuInfo info = entry as Aoc.AocMenuInfo;
                IDictionary<string, object> d = info != null ? IxnelixSplitterPanel.MenuInfoToDictionary(info) : (IDictionary<string, object>)entry;
                string text = Get(d, "text") as string;
                ToolStripItem item;
                if (text == "-")
                {
                    item = new ToolStripSeparator();
                }
                else
                {
                    ToolStripMenuItem mi = new ToolStripMenuItem(text);
                    mi.Name = Get(d, "name") as string ?? string.Empty;
                    object image = Get(d, "image");
                    mi.Image = image is string ? ImageLoader.Load((string)image, true) : image as Image;
                    mi.Enabled = Eval(obj, Get(d, "enabled"), true);
                    mi.Checked = Eval(obj, Get(d, "checked"), false);
                    IEnumerable children = Get(d, "items") as IEnumerable;
                    if (children != null)
                    {
                        AddItems(mi.DropDownItems, obj, children, component, callback);
                    }
                    string call = Get(d, "call") as string;
                    object list;
                    if (!string.IsNullOrEmpty(call) && TryResolve(obj, call, out list) && list is IEnumerable)
                    {
                        AddItems(mi.DropDownItems, obj, (IEnumerable)list, component, callback);
                    }
                    string command = Get(d, "command") as string;
                    if (!string.IsNullOrEmpty(command))
                    {
                        mi.Tag = command;
                        if (callback != null)
                        {
                            mi.Click += delegate { OnItemClick(command, component, callback); };
                        }
                    }
                    item = mi;
                }
                item.Available = Eval(obj, Get(d, "available"), true);
                target.Add(item);
            }
        }

        private static void OnItemClick(string command, string component, MenuClickDelegate callback)
        {
            string cmd = command;
            string parm = "";
            Match m = Regex.Match(command, @"\((.*)\)");
            if (m.Success)
            {
                parm = m.Groups[1].Value.Trim();
                cmd = command.Replace(m.Value, "");
            }
            callback(component, cmd, parm);
        }

        private static object Get(IDictionary<string, object> d, string key)
        {
            object value;
            return d.TryGetValue(key, out value) ? value : null;
        }

        private static bool Eval(object obj, object expression, bool defaultValue)
        {
            if (expression is bool)
            {
                return (bool)expression;
            }
            bool value = defaultValue;
            TryEvalBoolProperty(obj, expression as string, ref value);
            return value;
        }

        /// <summary>
        /// The value of obj's member named by expression: "Name" (a property, field or parameterless
        /// method) or "Name(arg)" (a method taking one string), searched up obj's classes.
        /// </summary>
        private static bool TryResolve(object obj, string expression, out object result)
        {
            result = null;
            string name = expression.Trim();
            string arg = null;
            int open = name.IndexOf('(');
            if (open > 0 && name.EndsWith(")"))
            {
                arg = name.Substring(open + 1, name.Length - open - 2).Trim();
                name = name.Substring(0, open).Trim();
            }
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
            {
                if (arg == null)
                {
                    PropertyInfo p = t.GetProperty(name, MemberFlags);
                    if (p != null && p.GetIndexParameters().Length == 0)
                    {
                        result = p.GetValue(obj, null);
                        return true;
                    }
                    FieldInfo f = t.GetField(name, MemberFlags);
                    if (f != null)
                    {
                        result = f.GetValue(obj);
                        return true;
                    }
                }
                foreach (MethodInfo m in t.GetMethods(MemberFlags))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && (arg == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType == typeof(string)))
                    {
                        result = m.Invoke(obj, arg == null ? null : new object[] { arg });
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
    }

    /// <summary>Second name of LanralinMenuManager.</summary>
    public class AocMenuManager : LanralinMenuManager
    {
    }
}
