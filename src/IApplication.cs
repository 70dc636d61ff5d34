/*
 * The application contract seen by zones, notebooks, pages and controls. It exposes the object
 * collections, options, command and control managers, and the skin and draw-style lookups. It also
 * covers layout save and load, menu and key routing, and exit. Hosted objects raise changes
 * through OnAceApplicationEvent, and listeners receive them through AceApplicationEvent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// The application as seen by its zones, notebooks, pages and controls.
	/// </summary>
	public interface IApplication : IIxnelixObject, ISaveable, ICloneable
	{
		XIxnelixBar AceBar { get; }
		IxnelixZoneCollection ZoneCollection { get; }
		/// <summary>
		/// Despite its name, this property returns the notebook collection type.
		/// </summary>
		IxnelixNotebookCollection WindowCollection { get; }
		ExtraWindowCollection ExtraWindowCollection { get; }
		IxnelixPageCollection PageCollection { get; }
		IxnelixApplicationOptions Options { get; }
		ObjectBrowser ObjectBrowser { get; }
		Image Image { get; }
		Icon Icon { get; }
		void ShowPropertiesForObject(object aceObject);
		void ShowPropertyForObject(object aceObject, PropertyInfo pi);
		bool LazyLoading { get; set; }
		bool SilentExit { get; set; }
		/// <summary>
		/// Handlers receive CancelEventArgs, whose Cancel flag they can set to ask that the exit
		/// stop.
		/// </summary>
		event CancelEventHandler BeforeExit;
		event AceApplicationEventHandler AceApplicationEvent;
		AceCommandManager AceCommandManager { get; }
		bool Dirty { get; set; }
		string Name { get; }
		int MaxAllowedNotebooks { get; }
		int MaxAllowedZones { get; }
		MaximizeType MaximizeMode { get; set; }
		bool AllowSplitters { get; }
		AceControlsManager AceControlsManager { get; }
		XmlElement BarTickerXml { get; }
		Version Version { get; }
		void Exit();
		bool IsLoading { get; }
		bool SilentMode { get; set; }
		bool SavingLayout { get; }
		void ErrorMessage(string message);
		void ErrorMessage(string message, string sender, string subject);
		/// <summary>
		/// Takes the event type with two untyped payloads, whose meaning depends on the type.
		/// </summary>
		void OnAceApplicationEvent(AceApplicationEventType eventType, object data, object data1);
		void ProvideHelp();
		void NewZone();
		/// <summary>
		/// GetDrawStyle has two lookups: one from a component object and one from a string element
		/// path.
		/// </summary>
		DrawStyle GetDrawStyle(object componentToStyle);
		DrawStyle GetDrawStyle(string elementsPath);
		DrawStyle GetMenuDrawStyle(string elementsPath);
		event SkinEventHandler CurrentSkinChanged;
		void ShowStyleDialog(object obj);
		void ShowColorRefDialog(object obj);
		AocAttribsList GetSkinsMenuInfo();
		AocAttribsList GetSkinImagesMenuInfo();
		void SwitchSkin(int idx);
		void SwitchSkinImages(int idx);
		void ShowAboutForm();
		void ShowMaintenanceForm();
		/// <summary>
		/// Takes an explicit target path, while SaveLayoutAs takes none and only the orphan-cleanup
		/// flag.
		/// </summary>
		void SaveLayout(bool cleanOrphans, string layoutFilePath);
		void SaveLayoutAs(bool cleanOrphans);
		void SaveCurrentZone();
		void LoadSingleZone(string filename);
		void LoadLayoutFromFile();
		void LoadEmptyLayout();
		void SendLayout();
		void AdjustLayoutToScreen(bool onInit);
		void MenuCommand(object sender, string command, string parm);
		AocAttribsList GetMenu(string parm);
		object GetProperty(string prop);
		void OpenApplicationDataFolder();
		void OpenProgramFolder();
		void ProviderCommand(object s);
		void OpenConnectionStringDialog(string dbName);
		void InstallExcelAddin();
		void FreeMemory();
		void AnnoyingWindows();
		/// <summary>
		/// The message is passed by ref, so an implementation can change what the caller sees
		/// afterward.
		/// </summary>
		bool ProcessIxnelixKey(object sender, ref Message msg, Keys keyData);
		bool ProcessMouseWheel(object sender, MouseEventArgs e);
		bool SupportDragToTitle(DragEventArgs e);
		bool HandleDropOnTitle(DragEventArgs e);
		void BringToFront();
		bool SuspendDesktopAlerts { get; set; }
		bool MenuClick(string component, string cmd, string parm);
		string ShortCaption { get; }
	}
}
