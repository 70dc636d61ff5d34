using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solvelin.Ace.UI.CommandSupport;
using Solvelin.Ace.UI.ObjExplRules;
using Solvelin.Ace.Util;
using System.Drawing.Design;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// A collection of zones
	/// </summary>
	[SaveAsElement()]
	[AceObjectImage("Solvelin.Ace.UI.Resources.zones.png;Ixnelix")]
	public class IxnelixZoneCollection : AceCollectionWithEvents<IxnelixZone>
	{
		// Variables
		private ZoneEventHandler SelectedZoneChangedEvent;
		private IxnelixZone m_SelectedZone;

		// Constructor
		public IxnelixZoneCollection()
		{
			this.PropertyChanged += new EventHandler(this.HandlePropertyChanged);
		}

		private void HandlePropertyChanged(object sender, EventArgs e)
		{
			if (this.m_SelectedZone == null)
				return;

			// check if the selected zone is still part of the collection
			bool selectedZoneIsPartOfCollection = false;
			foreach (IxnelixZone curZone in this)
				if (curZone == this.m_SelectedZone)
				{
					selectedZoneIsPartOfCollection = true;
					break;
				}
			// otherwise deactivate
			if (!selectedZoneIsPartOfCollection)
				this.InternalSetZone(null);
		}

		public override string ToString()
		{
			return Locale.GetString("אזורים");
		}

		/// <summary>
		/// Occurs when the selected zone has changed
		/// </summary>
		public event ZoneEventHandler SelectedZoneChanged
		{
			add { this.SelectedZoneChangedEvent = (ZoneEventHandler)System.Delegate.Combine(this.SelectedZoneChangedEvent, value); }
			remove { this.SelectedZoneChangedEvent = (ZoneEventHandler)System.Delegate.Remove(this.SelectedZoneChangedEvent, value); }
		}

		/// <summary>
		/// Changes the zone position
		/// </summary>
		/// <param name="zone">Zone to move</param>
		/// <param name="newIndex">The new index of the zone</param>
		public void RelocateZone(IxnelixZone zone, int newIndex)
		{
			// Step 1: Find old index
			int oldIndex = -1;
			for (int i = 0; i < this.Count; i++)
				if (this[i] == zone)
				{
					oldIndex = i;
					break;
				}

			// invalid ops
			if (oldIndex == -1 || oldIndex == newIndex ||
				newIndex == -1 || oldIndex == newIndex - 1)
			{
				return;
			}

			// Step 2: Relocate zone
			// calculate offset, insert
			if (oldIndex < newIndex) newIndex--;
			// remember the selected zone, remove and insert at the new index
			IxnelixZone selectedZone = IxnelixGui.Application.ZoneCollection.SelectedZone;
			this.Remove(zone);
			this.Insert(newIndex, zone);
			IxnelixGui.Application.ZoneCollection.SelectedZone = selectedZone;
		}

		/// <summary>
		/// Sets or gets the selected zone
		/// </summary>
		[SaveableAttribute()]
		[GlobalizedDisplayName("אזור נוכחי")]
        [GlobalizedCategoryAttribute("Properties")]
		public IxnelixZone SelectedZone
		{
			get
			{
				return this.m_SelectedZone;
			}
			set
			{
				if (this.m_SelectedZone == value)
					return;
				IxnelixZone oldZone = this.m_SelectedZone;
				// note: this causes a call to InternalSetZone
				this.InternalSetZone(value);
				this.m_SelectedZone = value;
				if (oldZone != null)
				{
					oldZone.SetActiveStatus(false);
					oldZone.Deactivate();
				}

				// fire system event
				IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.SelectedZoneChanged, this.m_SelectedZone);
			}
		}

		/// <summary>
		/// Internal method that allows to change the current zone without
		/// changing the system state.
		/// </summary>
		/// <param name="zone">Zone to change set</param>
		internal void InternalSetZone(IxnelixZone zone)
		{
			// remove the detail views that are not part of the new zone
			if (this.m_SelectedZone == null)
			{
				// deactivate all zones
				IApplication app = IxnelixGui.Application;
				foreach (IxnelixZone curZone in app.ZoneCollection)
					curZone.Deactivate();
			}
			else
			{
				// store all detailed notebooks that are no more part of the new zone configuration
				List<IxnelixNotebookView> items = new List<IxnelixNotebookView>();
				foreach (IxnelixNotebookView curView in this.m_SelectedZone.WindowViewCollection)
				{
					IxnelixNotebook nb = curView.IxnelixNotebook;
					if (nb != null && nb.DetailsType != DetailsWindowType.None && !IxnelixNotebook.IsInZone(nb, zone))
						items.Add(curView);
				}
				foreach (IxnelixNotebookView item in items)
					item.InternalRemoveWindowView();
			}

			// store old zone, set zone
			IxnelixZone oldZone = this.m_SelectedZone;
			this.m_SelectedZone = zone;

			// notify elements about state change
			if (this.m_SelectedZone != null)
				this.m_SelectedZone.Activate();
			if (oldZone != null)
				oldZone.Deactivate();

			// fire event
			if (SelectedZoneChangedEvent != null)
				SelectedZoneChangedEvent(this, new ZoneEventArgs(oldZone));
		}

		/// <summary>
		/// Helper method to find all zones containing an Ace object
		/// </summary>
		/// <param name="obj">Object</param>
		/// <returns>List of zones</returns>
		public List<IxnelixZone> GetContainingZones(object obj)
		{
			// build result
			List<IxnelixZone> results = new List<IxnelixZone>();

			// try to find notebook
			Control ctrl = obj as Control;
			if (ctrl != null)
			{
				IxnelixNotebook nb = Window.GetParent<IxnelixNotebook>(ctrl);

				// find all fitting zones
				if (nb != null)
					foreach (IxnelixZone zone in this)
						foreach (IxnelixNotebookView view in zone.WindowViewCollection)
							if (view.IxnelixNotebook == nb)
								results.Add(zone);
			}

			// done
			return results;
		}

		// Properties

		/// <summary>
		/// Id of the zone collection (fixed to always be the same)
		/// </summary>
		public override string Id
		{
			get { return string.Empty; }
		}
	}

	/// <summary>
	/// Event handler for a zone event
	/// </summary>
	public delegate void ZoneEventHandler(object sender, ZoneEventArgs e);

	/// <summary>
	/// Event arguments of a zone event
	/// </summary>
	public class ZoneEventArgs : EventArgs
	{
		IxnelixZone			    m_PreviousZone;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="prevZone">The zone previously chosen</param>
		public ZoneEventArgs(IxnelixZone prevZone)
		{
			this.m_PreviousZone = prevZone;
		}

		/// <summary>
		/// The zone previously chosen
		/// </summary>
		public IxnelixZone PreviousZone
		{
			get { return m_PreviousZone; }
		}

	}
}
