/*
 * Base form for the application's bars; it turns menu item clicks into named commands and forwards
 * them to the IxnelixGui application. OnStartMenuClick splits an item's Tag of the form
 * "name(param)" into a command and a parameter. MenuClick offers that pair to the application
 * first, then handles known commands in its switch and passes unknown ones to the application's
 * MenuCommand. The remaining members expose application menus, properties and skin lists. They
 * also supply virtual defaults that derived bars override for screen id, XML save and load, and
 * status display.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using Solvelin.Ace;
using Solvelin.Ace.Util;
using Solvelin.Ace.UI;
using Solvelin.Ace.Data;
using AocControl.V3;
using AocMisc;
using Aoc;

using Infragistics.Win.UltraWinTabControl;
using Solvelin.Ace.Xsd;
using Solvelin.Ace.Exteder;
using Solvelin.Ace.Apollo;

namespace Solvelin.Ace.UI
{
    public abstract class XIxnelixBar : Form
    {
        /// <summary>
        /// Defaults: screen id 0, no XML element, and loading from an element does nothing.
        /// </summary>
        public virtual int GetScreenId() { return 0; }
        public virtual XmlElement GetXmlElement(XmlDocument doc) { return null; }
        public virtual void LoadFromElement(XmlElement el) { }

        /// <summary>
        /// Ignores senders that aren't menu items or that have no Tag. The regex is greedy and
        /// takes everything from the first "(" to the last ")" as the trimmed parameter. Example:
        /// Tag "skinid( 3 )" gives cmd "skinid" and parm "3".
        /// </summary>
        protected virtual void OnStartMenuClick(object sender, EventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            string cmd = "";
            if (mi == null || mi.Tag == null)
                return;
            cmd = mi.Tag.ToString();
            string parm = "";
            Match m = Regex.Match(cmd, @"\((.*)\)");
            if (m.Success)
            {
                parm = m.Groups[1].Value.Trim();
                string srch = m.Groups[0].Value;
                // Replace removes every occurrence of the matched parenthesized text, leaving only
                // the command name; the component passed on is always "AceButton".
                cmd = cmd.Replace(srch, "");
            }
            MenuClick("AceButton", cmd, parm);
        }

        /// <summary>
        /// Empty or null commands do nothing. The application's MenuClick gets the first chance,
        /// and when it returns true the switch is skipped, so the application can take over any
        /// command listed below.
        /// </summary>
        public virtual void MenuClick(string component, string cmd, string parm)
        {
            if (string.IsNullOrEmpty(cmd))
                return;
            if (IxnelixGui.Application.MenuClick(component, cmd, parm))
                return;

            switch (cmd)
            {
                case "Style":
                    IxnelixGui.Application.ShowStyleDialog(this);
                    break;
                case "StyleCR":
                    IxnelixGui.Application.ShowColorRefDialog(this);
                    break;
                case "Properties":
                    IxnelixGui.Application.ShowPropertiesForObject(this);
                    break;
                case "NewZone":
                    IxnelixGui.Application.NewZone();
                    break;
                case "ShowAboutForm":
                    IxnelixGui.Application.ShowAboutForm();
                    break;
                case "ShowMaintenanceForm":
                    IxnelixGui.Application.ShowMaintenanceForm();
                    break;
                case "SaveLayout":
                    IxnelixGui.Application.SaveLayout(false, null);
                    break;
                case "SaveLayoutAs":
                    IxnelixGui.Application.SaveLayoutAs(false);
                    break;
                case "SaveCurrentZone":
                    IxnelixGui.Application.SaveCurrentZone();
                    break;
                case "LoadSingleZone":
                    IxnelixGui.Application.LoadSingleZone(null);
                    break;
                case "LoadLayoutFromFile":
                    IxnelixGui.Application.LoadLayoutFromFile();
                    break;
                case "LoadEmptyLayout":
                    IxnelixGui.Application.LoadEmptyLayout();
                    break;
                case "SendLayout":
                    IxnelixGui.Application.SendLayout();
                    break;
                case "AdjustLayoutToScreen":
                    IxnelixGui.Application.AdjustLayoutToScreen(false);
                    break;
                case "OpenApplicationDataFolder":
                    IxnelixGui.Application.OpenApplicationDataFolder();
                    break;
                case "OpenProgramFolder":
                    IxnelixGui.Application.OpenProgramFolder();
                    break;
                case "ShowAceOptions":
                    IxnelixGui.Application.ShowPropertiesForObject(IxnelixGui.Application.Options);
                    break;
                // The parameter carries the provider command name; an empty one is ignored.
                case "ProviderCommand":
                    if (!string.IsNullOrEmpty(parm))
                        IxnelixGui.Application.ProviderCommand(parm);
                    break;
                case "ProviderCommandXDataReload":
                    IxnelixGui.Application.ProviderCommand("XDataLoad");
                    break;
                case "OpenConnectionStringDialogHist":
                    IxnelixGui.Application.OpenConnectionStringDialog("hist");
                    break;
                case "OpenConnectionStringDialogRss":
                    IxnelixGui.Application.OpenConnectionStringDialog("rss");
                    break;
                case "OpenConnectionStringDialogPoz":
                    IxnelixGui.Application.OpenConnectionStringDialog("poz");
                    break;
                case "InstallExcelAddin":
                    IxnelixGui.Application.InstallExcelAddin();
                    break;
                case "FreeMemory":
                    IxnelixGui.Application.FreeMemory();
                    break;
                case "AnnoyingWindows":
                    IxnelixGui.Application.AnnoyingWindows();
                    break;
                // The numeric commands skinid, skinimagesid and getzone need an integer parameter
                // and throw AceException when it doesn't parse.
                case "skinid":
                    int skinid = 0;
                    if (!int.TryParse(parm, out skinid))
                        throw new AceException("IxnelixBar: invalid menu for Skin");
                    IxnelixGui.Application.SwitchSkin(skinid);
                    break;
                case "skinimagesid":
                    int skimgid = 0;
                    if (!int.TryParse(parm, out skimgid))
                        throw new AceException("IxnelixBar: invalid menu for Skin Images");
                    IxnelixGui.Application.SwitchSkinImages(skimgid);
                    break;
                case "getzone":
                    int idx = 0;
                    if (!int.TryParse(parm, out idx))
                        throw new AceException("IxnelixBar: invalid menu for Zone");
                    SelectZoneAtIndex(idx);
                    break;
                case "Exit":
                    IxnelixGui.Application.Exit();
                    break;
                // Commands not listed above go to the application's MenuCommand, with this bar as
                // the source.
                default:
                    IxnelixGui.Application.MenuCommand(this, cmd, parm);
                    break;
            }
        }

        public AocAttribsList GetAppMenu(string parm) 
        {
            return IxnelixGui.Application.GetMenu(parm);
        }

        public object GetAppProperty(string prop) 
        {
            return IxnelixGui.Application.GetProperty(prop);
        }

        public AocAttribsList GetSkinsMenu() 
        {
            return IxnelixGui.Application.GetSkinsMenuInfo();
        }

        public AocAttribsList GetSkinImagesMenu() 
        {
            return IxnelixGui.Application.GetSkinImagesMenuInfo();
        }

        /// <summary>
        /// Queries the application's skin menu list on every read; true when it has at least one
        /// entry.
        /// </summary>
        public bool AnySkin
        {
            get { return GetSkinsMenu().Count > 0; }
        }

        /// <summary>
        /// Returns silently when no zone collection exists or idx is past its end; otherwise makes
        /// that zone current through InternalSetZone.
        /// </summary>
        private void SelectZoneAtIndex(int idx)
        {
            if (IxnelixGui.Application.ZoneCollection == null || IxnelixGui.Application.ZoneCollection.Count <= idx)
                return;
            IxnelixGui.Application.ZoneCollection.InternalSetZone(IxnelixGui.Application.ZoneCollection[idx]);
        }

        /// <summary>
        /// Defaults for status display: no icon name and empty text.
        /// </summary>
        public virtual string StatusIconName 
        {
            get { return null; }
        }

        public virtual string StatusText
        {
            get { return ""; }
        }
    }
}
