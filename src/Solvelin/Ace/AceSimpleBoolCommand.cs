/*
 * A two-state command with separate captions and images for the checked state. Each Execute flips
 * Checked before running the base command. A change of Checked is copied into the first command
 * parameter when one exists, and only real changes raise CheckedChanged.
 */
using System;

namespace Solvelin.Ace
{
public class AceSimpleBoolCommand : AceSimpleCommand
  {
    bool m_Checked;
    
    string m_CaptionTrue;
    System.Drawing.Image m_ImageTrue;

    /// <summary>
    /// Passes null for the true-state caption and image.
    /// </summary>
    public AceSimpleBoolCommand(string caption, System.Drawing.Image image, object obj, string methodName): this(caption, null, image, null, obj, methodName)
    {
    }
    
    public AceSimpleBoolCommand(string captionFalse, string captionTrue, System.Drawing.Image imageFalse, System.Drawing.Image imageTrue, object obj, string methodName): base(captionFalse, imageFalse, obj, methodName)
    {
      m_CaptionTrue = captionTrue;
      m_ImageTrue = imageTrue;
    }
    
    
    
    public event EventHandler  CheckedChanged;
    
    public bool Checked
    {
      get{return m_Checked;}
      set
      {
        if(value == m_Checked)
          return;
        
        m_Checked = value;

        // Keeps the first parameter in step with the state; without parameters only the field
        // changes.
        if(Parameters != null && Parameters.Length>0)
          Parameters[0] = m_Checked;

        if(CheckedChanged != null)
          CheckedChanged(this, EventArgs.Empty);
      }
    }
    
    public string CaptionTrue
    {
      get{return m_CaptionTrue;}
      set{m_CaptionTrue =  value;}
    }
    
    public System.Drawing.Image ImageTrue
    {
      get{return m_ImageTrue;}
      set{m_ImageTrue = value;}
    }

    
    public override void Execute()
    {
      // Toggling first means Parameters[0] already holds the new state when base.Execute runs.
      Checked = ! Checked;
      base.Execute();
    }
    
    public override void RefreshImage()
    {
    	base.RefreshImage();
    	if (ImageTrue == null) return;
    	// The resource name is read from the image's Tag; an image without a string tag is kept as
    	// it is.
    	string resourceName = ImageTrue.Tag as string;
    	if (string.IsNullOrEmpty(resourceName)) return;
    	ImageTrue = Solvelin.Ace.Util.ImageLoader.Load(resourceName);
    }
  }
}
