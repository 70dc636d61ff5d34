/*
 * Holds a saveable snapshot of one display's full bounds and working area, copied from a WinForms
 * Screen or left empty by the parameterless constructor. The setters are internal, so code outside
 * this assembly can only read the stored rectangles. AceScreenCollection is a saveable list of
 * these snapshots.
 */
using Solvelin.Ace;
using System.Windows.Forms;
using System.Drawing;


namespace Solvelin.Ace.UI
{
  [SaveAsElement]
  public class AceScreen: IxnelixObject
  {
    Rectangle m_Bounds;
    Rectangle m_WorkingArea;

    public AceScreen()
    {
      m_Bounds = Rectangle.Empty;
      m_WorkingArea = Rectangle.Empty;
    }
    
    public AceScreen(Screen scr)
    {
      m_Bounds = scr.Bounds;
      m_WorkingArea = scr.WorkingArea;
    }
    
    
    [GlobalizedDisplayName("רזולוציית מסך")]
    [GlobalizedCategory("Properties")]
    [Saveable]
    public Rectangle Bounds
    {
      get{return m_Bounds;}
      internal set{m_Bounds = value;}
    }

    [GlobalizedDisplayName("אזור עבודה")]
    [GlobalizedCategory("Properties")]
    [Saveable]
    public Rectangle WorkingArea
    {
      get{return m_WorkingArea;}
      internal set{m_WorkingArea = value;}
    }
  }
  
  
  [SaveAsElement]
  public class AceScreenCollection : AceCollection<AceScreen>
  {
    public AceScreenCollection(): base()
    {
    }
  }
}
