using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Solvelin.Ace.Util
{
    /// <summary>
    /// Loads images, cursors and icons by a location string:
    /// "resource name;assembly name" (an embedded resource of that assembly), a file path, or a
    /// bare name such as "edit.png" (the program's embedded "Solvelin.Ace.UI.Resources.edit.png").
    /// A loaded image keeps its location in Tag. Nothing found gives null.
    /// </summary>
    public static class ImageLoader
    {
        private const string ResourcePrefix = "Solvelin.Ace.UI.Resources.";
        private static Image m_DefaultImage;

        /// <summary>A blank 16x16 image that stands for "no image of its own".</summary>
        public static Image DefaultImage
        {
            get
            {
                if (m_DefaultImage == null)
                    m_DefaultImage = new Bitmap(16, 16);
                return m_DefaultImage;
            }
        }

        /// <summary>A skin images folder whose files replace the program's images of the same name.</summary>
        public static string ImagesFolder { get; set; }

        #region Loading

        private static Stream Open(string location)
        {
            if (string.IsNullOrEmpty(location))
                return null;
            string name = location.Split(';')[0];
            if (ImagesFolder != null && (name.StartsWith(ResourcePrefix) || location.IndexOf(';') < 0))
            {
                string file = Path.Combine(ImagesFolder, name.StartsWith(ResourcePrefix) ? name.Substring(ResourcePrefix.Length) : name);
                if (File.Exists(file))
                    return File.OpenRead(file);
            }
            int sep = location.IndexOf(';');
            if (sep >= 0)
            {
                Assembly assembly = FindAssembly(location.Substring(sep + 1).Trim());
                return assembly == null ? null : assembly.GetManifestResourceStream(location.Substring(0, sep));
            }
            if (File.Exists(location))
                return File.OpenRead(location);
            Assembly own = typeof(ImageLoader).Assembly;
            return own.GetManifestResourceStream(location) ?? own.GetManifestResourceStream(ResourcePrefix + location);
        }

        private static Assembly FindAssembly(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                    return a;
            }
            try
            {
                return Assembly.Load(name);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public static Image Load(string location)
        {
            return Load(location, false);
        }

        /// <summary>The image at location (see the class); makeTransparent clears its background color.</summary>
        public static Image Load(string location, bool makeTransparent)
        {
            Bitmap image;
            using (Stream s = Open(location))
            {
                if (s == null)
                {
                    Lanralin.Logger.WriteVerbose("ImageLoader: no image at {0}", location);
                    return null;
                }
                using (Image read = Image.FromStream(s))
                {
                    image = new Bitmap(read);
                }
            }
            if (makeTransparent)
                image.MakeTransparent();
            image.Tag = location;
            return image;
        }

        /// <summary>The image at location, or DefaultImage.</summary>
        public static Image GetImageFromString(string location)
        {
            return Load(location) ?? DefaultImage;
        }

        /// <summary>The image of the AceObjectImage attribute of t (or its bases), or DefaultImage.</summary>
        public static Image GetImageForType(Type t)
        {
            AceObjectImageAttribute a = Reflection.GetAttribute(typeof(AceObjectImageAttribute), t) as AceObjectImageAttribute;
            return a == null ? DefaultImage : GetImageFromString(a.LocationString);
        }

        public static Image GetImageForObject(object o)
        {
            return o == null ? DefaultImage : GetImageForType(o.GetType());
        }

        /// <summary>The cursor at location (see the class); null when none is found.</summary>
        public static Cursor LoadCursor(string name)
        {
            using (Stream s = Open(name))
            {
                return s == null ? null : new Cursor(s);
            }
        }

        /// <summary>The icon at location (see the class); null when none is found.</summary>
        public static Icon LoadIcon(string name)
        {
            using (Stream s = Open(name))
            {
                return s == null ? null : new Icon(s);
            }
        }

        #endregion
    }
}
