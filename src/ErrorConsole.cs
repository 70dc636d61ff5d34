/*
 * A tool window that lists timestamped error lines with the newest selected, and that can open
 * with a growing black placeholder travelling from a given point. Every change to m_Messages
 * rebuilds the ListBox from it. ShowAnimated starts a 20 ms timer. Each tick moves and enlarges
 * AnimForm, and at the end point the timer is disposed, the placeholder closed and the real window
 * shown topmost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
  [AceObjectImage("Solvelin.Ace.UI.Resources.errorconsole.png;Ixnelix")]
  public class ErrorConsole : System.Windows.Forms.Form
  {
    /// <summary>
    /// Number of ticks the path is split into: each tick moves a third of the distance and adds a
    /// third of the console's width and height.
    /// </summary>
    private const int NumberOfSteps = 3;

    List<String> m_Messages;
    Timer m_AnimTimer;
    AnimForm m_AnimForm;
    Point m_EndPoint, m_StartPoint;
    float m_SpeedX, m_SpeedY;
    int m_CurrTick;
    float m_Aspect;
    #region Designer Component
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ListBox m_ListBox;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton m_btnClearAll;
    #endregion

    public ErrorConsole()
    {
      InitializeComponent();
      // Centres the window in the primary screen's working area using integer division. A
      // 1920x1040 area at the origin and a 475-wide form give X = 722.
      Rectangle screenRect = Screen.PrimaryScreen.WorkingArea;
      this.StartPosition = FormStartPosition.Manual;
      this.Location = new Point((screenRect.Left + ((screenRect.Width - this.Width) / 2)),
        (screenRect.Top + ((screenRect.Height - this.Height) / 2)));
      m_Messages = new List<string>();
      Redraw();
    }

    public void AddMessage(string msg)
    {
      string time = DateTime.Now.ToString("dd-MM-yy HH:mm:ss :: ");

      m_Messages.Add(time + msg);
      m_btnClearAll.Enabled = true;
      Redraw();
    }

    public void ClearAll()
    {
      m_btnClearAll.Enabled = false;
      m_Messages.Clear();
      Redraw();
    }

    void Redraw()
    {
      m_ListBox.Items.Clear();

      foreach (string e in m_Messages)
      {
        m_ListBox.Items.Add(e);
      }

      // Selecting the last index scrolls to the newest entry. On an empty list this is -1, which
      // clears the selection.
      m_ListBox.SelectedIndex = m_ListBox.Items.Count - 1;
    }


    public override string ToString()
    {
      return Util.Locale.GetString("חלון שגיאות");
    }

    void m_btnClearAll_Click(object sender, EventArgs e)
    {
      // The button does not call ClearAll itself; it passes null to the application's
      // ErrorMessage.
      IApplication app = IxnelixGui.Application;
      app.ErrorMessage(null);     
    }

    #region Animated Open
    public void ShowAnimated(Point from)
    {
      // An already visible console is only raised and made topmost, without animating again.
      if (Visible)
      {
        BringToFront();
        this.TopMost = true;
        return;
      }

      StartAnimation(from, Location);
    }

    /// <summary>
    /// Returns at once while a timer exists, so a call made during an animation is ignored. The end
    /// point is the Location set by the constructor.
    /// </summary>
    private void StartAnimation(Point start, Point end)
    {
      // Anything in progress?
      if (m_AnimTimer != null) return;

      // Init points etc
      m_AnimTimer = new Timer();

      m_StartPoint = start;
      m_EndPoint = end;
      m_SpeedX = (m_EndPoint.X - m_StartPoint.X) / (float)NumberOfSteps;
      m_SpeedY = (m_EndPoint.Y - m_StartPoint.Y) / (float)NumberOfSteps;
      m_CurrTick = 0;

      m_AnimForm = new AnimForm(start);
      // The real console's width-to-height ratio, passed to SetSize so the placeholder keeps those
      // proportions.
      m_Aspect = (float)Width / (float)Height;
      m_AnimForm.Show();
      m_AnimForm.SetSize(m_Aspect);

      m_AnimTimer.Interval = 20;
      m_AnimTimer.Tick += new EventHandler(AnimTimer_Tick);
      m_AnimTimer.Start();
    }

    void AnimTimer_Tick(object sender, EventArgs e)
    {
      // Calculate m_EndPoint
      int newX = (int)(m_SpeedX * m_CurrTick + m_StartPoint.X);
      int newY = (int)(m_SpeedY * m_CurrTick + m_StartPoint.Y);

      // Truncating to int can leave the point a pixel short, so snapping within 4 pixels lets the
      // equality check below succeed. From (0,0) to (300,150), ticks 0 to 3 give (0,0), (100,50),
      // (200,100) and (300,150), and the fourth tick stops.
      if (Math.Abs(m_EndPoint.X - newX) < 4) newX = m_EndPoint.X;
      if (Math.Abs(m_EndPoint.Y - newY) < 4) newY = m_EndPoint.Y;

      m_AnimForm.Location = new Point(newX, newY);
      if (m_EndPoint.Equals(m_AnimForm.Location))
      {
        // We've reached the end
        m_AnimTimer.Stop();
        m_AnimTimer.Dispose();
        m_AnimTimer = null;
        m_AnimForm.Close();
        base.Show();
        this.TopMost = true;
        return;
      }

      // Growth per tick is a third of the console's size, capped below at its full size.
      int diffW = this.Width / NumberOfSteps;
      int diffH = this.Height / NumberOfSteps;


      Size newSize = m_AnimForm.Size;

      newSize.Width += diffW;
      newSize.Height += diffH;

      if (newSize.Width > this.Width)
        newSize.Width = this.Width;
      if (newSize.Height > this.Height)
        newSize.Height = this.Height;

      m_AnimForm.Size = newSize;
      m_AnimForm.SetSize(m_Aspect);

      m_CurrTick++;
    }

    class AnimForm : Form
    {
      public AnimForm(Point start)
      {
        this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        this.StartPosition = FormStartPosition.Manual;
        this.ShowInTaskbar = false;
        this.Location = start;
        this.Size = new Size(5, 5);
        this.BackColor = Color.Black;
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        // For Mono: a bordered form this small gets a negative client area, on which its painting fails.
        if (Type.GetType("Mono.Runtime") != null)
          this.FormBorderStyle = FormBorderStyle.None;
        this.TopMost = true;
      }

      /// <summary>
      /// Resizes to the given width-to-height ratio. It keeps the height when the ratio is above 1
      /// or the form is wider than tall, and otherwise keeps the width. A ratio of 1.8 at height 85
      /// gives width 153.
      /// </summary>
      public void SetSize(float asp)
      {
        float w, h;

        if (asp > 1)
        {
          h = this.Height;
          w = h * asp;
        }
        else if (this.Width > this.Height)
        {
          h = this.Height;
          w = h * asp;
        }
        else
        {
          w = this.Width;
          h = w / asp;
        }

        this.Size = new Size((int)w, (int)h);
      }
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorConsole));
            this.m_ListBox = new System.Windows.Forms.ListBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.m_btnClearAll = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ListBox
            // 
            this.m_ListBox.BackColor = System.Drawing.Color.Black;
            this.m_ListBox.ColumnWidth = 50;
            this.m_ListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ListBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.m_ListBox.ForeColor = System.Drawing.Color.White;
            this.m_ListBox.FormattingEnabled = true;
            this.m_ListBox.HorizontalScrollbar = true;
            this.m_ListBox.IntegralHeight = false;
            this.m_ListBox.ItemHeight = 16;
            this.m_ListBox.Items.AddRange(new object[] {
            "first line",
            "second line"});
            this.m_ListBox.Location = new System.Drawing.Point(0, 0);
            this.m_ListBox.Name = "m_ListBox";
            this.m_ListBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.m_ListBox.Size = new System.Drawing.Size(459, 224);
            this.m_ListBox.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnClearAll});
            this.toolStrip1.Location = new System.Drawing.Point(0, 199);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(459, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // m_btnClearAll
            // 
            this.m_btnClearAll.Enabled = false;
            this.m_btnClearAll.Image = ((System.Drawing.Image)(resources.GetObject("m_btnClearAll.Image")));
            this.m_btnClearAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_btnClearAll.Name = "m_btnClearAll";
            this.m_btnClearAll.Size = new System.Drawing.Size(84, 22);
            this.m_btnClearAll.Text = "מחק הכל";
            this.m_btnClearAll.ToolTipText = "מחק הכול";
            this.m_btnClearAll.Click += new System.EventHandler(this.m_btnClearAll_Click);
            // 
            // ErrorConsole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(459, 249);
            this.Controls.Add(this.m_ListBox);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ErrorConsole";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "חלון שגיאות";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
    }
    #endregion
  }
}
