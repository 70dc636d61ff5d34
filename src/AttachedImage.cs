using System.Windows.Forms;
using System.Drawing;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// AttachedImage is a class that allows a developer to attach an image to
	/// a control, making that image and its functionallity belong to that control.
	/// The image is shown above the control, but it is not actually part of the 
	/// control, rather a member of it.
	/// </summary>
	public class AttachedImage
	{
		private Control m_Control;
		private Image m_Image;
		private PictureBox m_PictureBox;
	
		/// <summary>
		/// Constructor.
		/// </summary>
		public AttachedImage(Control control, Image image)
		{
			m_Control = control;
			m_Image = image;
			m_PictureBox = new System.Windows.Forms.PictureBox();

			m_PictureBox.Visible = false;
			m_PictureBox.Image = m_Image;
			m_PictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
		}
		
		/// <summary>
		/// Showe the image layout over the client area in the center of the client area.
		/// </summary>
		public void Show()
		{
			Point loc = new Point((m_Control.ClientRectangle.Width - m_Image.Width) /2,
				(m_Control.ClientRectangle.Height - m_Image.Height) /2);
			m_PictureBox.Location = loc;
			m_Control.Controls.Add(m_PictureBox);
			m_PictureBox.Visible = true;
			m_PictureBox.BringToFront();
		}
		
		/// <summary>
		/// Hide the attached image layout.
		/// </summary>
		public void Hide()
		{
			m_Control.Controls.Remove(m_PictureBox);
			m_PictureBox.Visible = false;
		}
	}
}
