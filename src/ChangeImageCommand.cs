/*
 * Lets the user pick an image file and assigns the loaded image to a property found by reflection
 * on the given object. The property name defaults to Image when none is given.
 */
using System.IO;
using System.Reflection;
using Aoc;
using Solvelin.Ace.Util;
using System.Windows.Forms;
using Solvelin.Ace.UI;

namespace Solvelin.Ace.UI
{
	public class ChangeImageCommand : BasicCommand
	{
		public ChangeImageCommand(object aceObject, string propName)
		{
			// When the object is null the constructor logs and returns, leaving every field null,
			// so Execute later only logs and does nothing.
			if (aceObject == null)
			{
				Logger.WriteError("ChangeImageCommand received empty aceObject");
				return;
			}

			m_AceObject = aceObject;
			this.Caption = "שנה תמונה";
			m_MesgBoxHeader = aceObject.ToString();
			string s = propName;
			if (string.IsNullOrEmpty(s))
				s = "Image";

			// GetProperty yields null if the type has no public property by that name, and Execute
			// treats that the same as a missing object.
			m_PropInfo = aceObject.GetType().GetProperty(s);
			
		}

		object m_AceObject;
		PropertyInfo m_PropInfo;
		
		string m_MesgBoxHeader;
	

		public override void Execute()
		{
			if (m_AceObject == null || m_PropInfo == null)
			{
				Logger.WriteError("ChangeImageCommand received empty aceObject");
				return;
			}

			string aceImageFolder = Path.Combine(AceFile.Instance.AceAppData, "Image");

			OpenFileDialog fd = new OpenFileDialog()
			{
				InitialDirectory = aceImageFolder			
			};

			fd.Title = "בחר תמונה";
			fd.Filter = "תמונות|*.BMP;*.JPG;*.GIF;*.png;*.jpeg;*.tiff|All files (*.*)|*.*";
			DialogResult result = fd.ShowDialog();
			if (result != DialogResult.OK)
				return;


			// A null result from the loader leaves the property untouched.
			System.Drawing.Image img = ImageLoader.Load(fd.FileName, true);
			if (img == null)
				return;

			m_PropInfo.SetValue(m_AceObject, img, null);
			

		
		}


		public override void UnExecute()
		{

		}
	}
}
