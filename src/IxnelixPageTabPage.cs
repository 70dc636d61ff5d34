/*
 * Hosts the page of an IxnelixPageView inside a StdTabControl tab page, filling it, with a thin
 * strip along the side where the tabs sit. The constructor docks the page, sets up the strip
 * through SetTabPanel, adds both controls while the page's root panel has IgnoreResize set, and
 * then subscribes to the page's PropertyChanged so the tab's text and image follow the page's
 * Caption and ImageIndex.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Solvelin.Ace;
using Solvelin.Ace.Util;
using Solvelin.Ace.UI;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// The tab page that accompanies a given <see cref="IxnelixPageView"/> in the Tab Control.
	/// </summary>
	class IxnelixPageTabPage : UltraTabPageControl
	{
		internal
			IxnelixPageTabPage
			(
			IxnelixPageView acePageView,
			StdTabControl tabControl
			)
		{
			if
			(
			acePageView == null
			||
			acePageView.IxnelixPage == null
			)
			{
				// A null view and a view without a page are both rejected, because the constructor
				// reads the page's IxnelixMesh and subscribes to its events.
				throw new AceNullParameterException( "acePageView" ) ;
			}
			this.RightToLeft = RightToLeft.No ;
			this.m_AcePageView = acePageView ;
			IxnelixPage page = acePageView.IxnelixPage ;
			this.Size = Screen.PrimaryScreen.WorkingArea.Size ;
			page.Dock = DockStyle.Fill ;
			// This sets the strip's dock side and size before the strip is added below.
			SetTabPanel( tabControl ) ;
			page.IxnelixMesh.RootPanel.IgnoreResize = true ;
			this.Controls.Add( page ) ;
			this.Controls.Add( this.m_TabPanel ) ;
			page.IxnelixMesh.RootPanel.IgnoreResize = false ;
			page.PropertyChanged += new EventHandler( HandlePropertyChanged ) ;
		}
		internal
			void
			SetTabPanel
			(
			StdTabControl tabControl
			)
		{
			// This is the strip's thickness in pixels, used as height for top or bottom tabs and
			// as width for left or right tabs.
			const int TabPanelSize = 3 ;
			// Determine the size of this panel from TabOrientation
			switch( tabControl.TabOrientation )
			{
				case TabOrientation.TopLeft:
				case TabOrientation.TopRight:
					{
						m_TabPanel.Dock = DockStyle.Top ;
						m_TabPanel.Height = TabPanelSize ;
					}
					break ;
				case TabOrientation.BottomLeft:
				case TabOrientation.BottomRight:
					{
						m_TabPanel.Dock = DockStyle.Bottom ;
						m_TabPanel.Height = TabPanelSize ;
					}
					break ;
				case TabOrientation.LeftTop:
				case TabOrientation.LeftBottom:
					{
						m_TabPanel.Dock = DockStyle.Left ;
						m_TabPanel.Width = TabPanelSize ;
					}
					break ;
				case TabOrientation.RightTop:
				case TabOrientation.RightBottom:
					{
						m_TabPanel.Dock = DockStyle.Right ;
						m_TabPanel.Width = TabPanelSize ;
					}
					break ;
			}
			// The strip takes the selected tab's back color.
			m_TabPanel.BackColor = tabControl.SelectedTabAppearance.BackColor ;
		}
		void
			HandlePropertyChanged
			(
			object sender,
			EventArgs e
			)
		{
			IxnelixPage page = this.m_AcePageView.IxnelixPage ;
			if( page == null )
			{
				return ;
			}
			// Tab can be null, and then there is no tab text or image to update.
			if( this.Tab == null )
			{
				return ;
			}
			this.Tab.Text = page.Caption ;
			this.Tab.Appearance.Image = page.ImageIndex ;
		}
		/// <summary>
		/// Gets the <see cref="IxnelixPageView"/> associated with this TabPage.
		/// </summary>
		internal IxnelixPageView AcePageView
		{
			get
			{
				return this.m_AcePageView ;
			}
		}
		private IxnelixPageView m_AcePageView ;
		private Panel m_TabPanel = new Panel() ;
	}
}
