/*
 * A hatched panel that moves to a set destination on a 50 ms timer. Setting Destination starts the
 * timer unless the panel is already there. Each tick jumps straight to the destination, and the
 * next tick stops the timer once Location matches. Background and foreground painting both use the
 * same diagonal hatch.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Solvelin.Ace.UI
{
  public class SplitLine: Panel
	{
    Timer m_Timer;
    Point m_Destination = Point.Empty;
    Color m_BackHatchColor = Color.Red;
    Color m_ForeHatchColor = Color.White;
    
	public SplitLine()
  {
    m_Timer = new Timer();
    m_Timer.Tick += new EventHandler(Timer_Tick);
    m_Timer.Interval = 50;
  }
  
  void Timer_Tick(object sender, EventArgs e)
  {
    if(Location == m_Destination)
    {
      m_Timer.Stop();
      return;
    }
    
    // The move is a single jump, not a step, so the timer runs for two ticks at most per
    // destination.
    Location = m_Destination;
  }
  
  public Point Destination
  {
    set
    {
      m_Destination = value;
      // Setting a destination equal to the current location stops any running timer instead of
      // starting it.
      if(value == Location)
      {
        m_Timer.Stop();
        return;
      }
      
      if(!m_Timer.Enabled)
        m_Timer.Start();
    }
  }
  
  public Color BackHatchColor
  {
    get{return m_BackHatchColor;}
    set{m_BackHatchColor = value;}
  }
  
  public Color ForeHatchColor
  {
    get{return m_ForeHatchColor;}
    set{m_ForeHatchColor = value;}
  }
  
  
  void Draw(PaintEventArgs e)
  {
    using(HatchBrush branch = new HatchBrush(HatchStyle.LightDownwardDiagonal, m_ForeHatchColor, m_BackHatchColor))
    {
      // Only the clip rectangle is filled, so each paint covers just the invalidated area.
      e.Graphics.FillRectangle(branch ,e.ClipRectangle);
    }
  }
  
  protected override void OnPaintBackground(PaintEventArgs e)
  {
    Draw(e);
  }
  
  protected override void OnPaint(PaintEventArgs e)
  {
    Draw(e);
  }
  
  protected override void Dispose(bool disposing)
  {
    if(disposing && m_Timer != null)
    {
      m_Timer.Stop();
      // Stops the timer and detaches the handler before disposing it, so no tick runs against a
      // disposed panel.
      m_Timer.Tick -= new EventHandler(Timer_Tick);
      m_Timer.Dispose();
    }
    base.Dispose(disposing);
  }
  
  
  
}
}
