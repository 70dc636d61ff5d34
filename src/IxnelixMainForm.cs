/*
 * Runs a borderless, minimised form that serves the tray icon. SetTrayInfo replaces the list of
 * icon names and the tooltip text, and a half-second timer cycles the icon through that list once
 * it holds two or more names. The list is locked while it is replaced and while the timer reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aoc;
using Solvelin.Ace;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	public class IxnelixMainForm : XIxnelixBar
	{
		#region Data

		private IContainer components;

		private NotifyIcon notifyIcon;
		private List<string> m_TrayIcons = new List<string>();

		protected int m_IconIndex;
		protected Timer m_AnimationTimer = new Timer();
		private string m_CurrentIconName;
		private string m_CurrentText;

		#endregion



		#region Public Interface


		public IxnelixMainForm()
		{
			InitializeComponent();

			m_AnimationTimer.Interval = 500;
			m_AnimationTimer.Tick += m_AnimationTimer_Tick;
			m_AnimationTimer.Start();
		}




		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// After loading, a zero size leaves the form with no visible area.
			Size = new Size(0, 0);
		}


		#endregion


		#region IIxnelixTrayInfo

		public override string StatusIconName
		{
			get
			{
				return m_CurrentIconName;
			}
		}

		public override string StatusText
		{
			get
			{
				return m_CurrentText;
			}
		}

		#endregion


		#region Public Interface

		public void SetTrayInfo(string icon, string text)
		{
			List<string> icons = new List<string>();
			icons.Add(icon);
			SetTrayInfo(icons, text);
		}

		public void SetTrayInfo(IEnumerable<string> icons, string text)
		{

			// An empty sequence returns early, keeping the previous icons and text. Count()
			// enumerates the sequence, and AddRange then walks it a second time.
			if (icons.Count() == 0)
				return;

			lock (m_TrayIcons)
			{
				m_TrayIcons.Clear();
				m_TrayIcons.AddRange(icons);

				SetNotifyIcon(m_TrayIcons[0]);
			}

			m_CurrentText = text;
			try
			{
				// NotifyIcon.Text throws ArgumentOutOfRangeException for strings over its length
				// limit, and in that case only the caption is shown.
				notifyIcon.Text = IxnelixGui.Application.Caption + Environment.NewLine + text;
			}
			catch (ArgumentOutOfRangeException)
			{
				notifyIcon.Text = IxnelixGui.Application.Caption;
			}
			if (!notifyIcon.Visible)
				notifyIcon.Visible = true;


		}

		public void SetTrayBalloon(string text, int timeout = 2000)
		{
			SetTrayBalloon("מגמה 20/20", text, timeout, ToolTipIcon.Info);
		}

		public void SetTrayBalloon(string title, string text, int timeout, ToolTipIcon icon = ToolTipIcon.Info)
		{
			notifyIcon.ShowBalloonTip(timeout, title, text, icon);
		}

		#endregion


		#region Private methods

		private void m_AnimationTimer_Tick(object sender, EventArgs e)
		{
			// The unlocked Count check is only a quick skip. The index is checked again under the
			// lock because the list may have been replaced by a shorter one. For example, with
			// three icons an index of 2 becomes 3 and wraps back to 0.
			if (m_TrayIcons.Count < 2)
				return;

			++m_IconIndex;

			string icon = null;

			lock (m_TrayIcons)
			{
				if (m_IconIndex >= m_TrayIcons.Count)
				{
					m_IconIndex = 0;
				}

				icon = m_TrayIcons[m_IconIndex];
			}

			SetNotifyIcon(icon);
		}


		private void SetNotifyIcon(string name)
		{
			m_CurrentIconName = name;
			notifyIcon.Icon = ImageLoader.LoadIcon(name);
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				notifyIcon.Visible = false;
				m_AnimationTimer.Stop();

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion



		#region IXNELIX Initialization

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Text = "IxnelixMainForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;

		}
		#endregion



	}
}
