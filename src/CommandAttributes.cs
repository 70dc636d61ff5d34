/*
 * Finds an object's commands through reflection. AceCommandAttribute marks parameterless methods
 * and, when it is built, works out a localized caption, an image that falls back to a default, and
 * a toolbar name. AceCommandsLoader.GetCommands wraps each marked method declared on the object's
 * runtime type in a MethodBasedCommand. For a view type it then adds the commands of the
 * underlying object, found by recursion, and finally whatever the object's GetCurrentCommands
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

using Solvelin.Ace.Util;
using System.Windows.Forms;
using System.Reflection;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// Use this attribute to specify that a method on AceObject can be executed as a command.
    /// The toolbar that will hold this command can optionaly be specified.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class AceCommandAttribute : Attribute
    {
        private string m_Caption;
        private Image m_Image;
        private string m_ToolbarName;

        /// <summary>
        /// Example: ("Save", null, null) gives the localized "Save", ImageLoader.DefaultImage and
        /// ToolBarsManager.DefaultToolbarName. An empty caption throws, and an image that fails to
        /// load is logged while the default image is kept.
        /// </summary>
        public AceCommandAttribute(string caption, string imageLocation, string toolbarName)
        {
            if (string.IsNullOrEmpty(caption))
                throw new AceNullParameterException("caption");

            m_Caption = Locale.GetString(caption);

            m_Image = ImageLoader.DefaultImage;
            if (!string.IsNullOrEmpty(imageLocation))
            {
                try
                {
                    m_Image = ImageLoader.Load(imageLocation);
                }
                catch (Exception e)
                {
                    Lanralin.Logger.WriteInfo("Cannot load image from location {0}. {1}.", imageLocation, e.Message);
                }
            }

			m_ToolbarName = ToolBarsManager.DefaultToolbarName;
            if (!string.IsNullOrEmpty(toolbarName))
                m_ToolbarName = Locale.GetString(toolbarName);
        }

		public AceCommandAttribute(string caption, string imageLocation)
			: this(caption, imageLocation, null) { }

		public AceCommandAttribute(string caption)
			: this(caption, null, null) { }

        public string Caption
        {
            get { return m_Caption; }
        }

        public Image Image
        {
            get { return m_Image; }
        }

        public string ToolbarName
        {
            get { return m_ToolbarName; }
        }
    }

    /// <summary>
    /// Loads the set of commands available for a specific ace object.
    /// Reads the AceCommand attribute on methods that can be executed as commands.
    /// Can optionaly get commands in other ways.
    /// </summary>
    class AceCommandsLoader
    {
        #region GetCommands

        internal static List<ICommand> GetCommands(IIxnelixObject aceObject)
        {
            if (aceObject == null)
                return null;

            // DeclaredOnly restricts the scan to methods declared on the runtime type itself, so
            // marked methods inherited from a base class are not found here.
            MethodInfo[] methodInfos = aceObject.GetType().GetMethods(BindingFlags.DeclaredOnly |
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            List<ICommand> commands = new List<ICommand>();

            foreach (MethodInfo item in methodInfos)
            {
                AceCommandAttribute attribute =
                    Reflection.GetAttribute(typeof(AceCommandAttribute), item) as AceCommandAttribute;
                if (attribute == null)
                    continue;
                // Methods that take parameters are skipped, because MethodBasedCommand.Execute
                // always invokes with an empty argument list.
                ParameterInfo[] items = item.GetParameters();
                if (items.Length > 0)
                    continue;

                commands.Add(new MethodBasedCommand(aceObject, item));
            }

            // For a view, the underlying object's commands are gathered the same way. If that
            // object is not an IIxnelixObject, the cast gives null, GetCommands returns null and
            // nothing is added.
            if (AceViewAttribute.IsView(aceObject.GetType()))
            {
                List<ICommand> viewCommands = GetCommands(AceViewAttribute.GetBaseObject(aceObject) as IIxnelixObject);
                if (viewCommands != null)
                {
                    foreach (ICommand baseCommand in viewCommands)
                        commands.Add(baseCommand);
                }
            }

            List<ICommand> additionalCommands = null;
            // An exception from GetCurrentCommands is logged, and the commands found through
            // reflection are still returned.
            try
            {
                additionalCommands = aceObject.GetCurrentCommands(null);
            }
            catch (Exception e)
            {
                Lanralin.Logger.WriteError("GetCurrentCommands on {0} exception: {1}", aceObject.GetType().Name, e.Message);
            }

            if (additionalCommands == null)
                return commands;

            commands.AddRange(additionalCommands);

            return commands;
        }

        #endregion GetCommands

        #region MethodBasedCommand

        /// <summary>
        /// Adapts a marked method to ICommand. It is always enabled and visible, has no
        /// sub-commands and cannot be undone. Its two events are never raised.
        /// </summary>
        internal class MethodBasedCommand : ICommand
        {
            private IIxnelixObject m_AceObject;
            private MethodInfo m_MethodInfo;
            private AceCommandAttribute m_AceCommandAttribute;

            internal MethodBasedCommand(IIxnelixObject aceObject, MethodInfo methodInfo)
            {
                m_AceObject = aceObject;
                m_MethodInfo = methodInfo;
                m_AceCommandAttribute = Reflection.GetAttribute(typeof(AceCommandAttribute), methodInfo) as AceCommandAttribute;
                // GetCommands wraps only methods that carry the attribute, so this assertion holds
                // for commands built there.
                System.Diagnostics.Trace.Assert(m_AceCommandAttribute != null);
            }

            #region ICommand Members

            public bool Enabled
            {
                get { return true; }
            }
            public event EventHandler EnabledChanged;

            public bool Visible
            {
                get { return true; }
            }
            public event EventHandler VisibleChanged;

            public string Caption
            {
                get { return m_AceCommandAttribute.Caption; }
            }

            public Image Image
            {
                get { return m_AceCommandAttribute.Image; }
            }

            public void Execute()
            {
                // Type.EmptyTypes is a zero-length array and serves here as the empty argument
                // list for the parameterless method. An exception thrown by the method reaches the
                // caller wrapped in a TargetInvocationException.
                m_MethodInfo.Invoke(m_AceObject, Type.EmptyTypes);
            }

            public void UnExecute()
            {
                throw new Lanralin.AceException("UnExecute is not implemented for this command");
            }

            public bool CanUndo
            {
                get { return false; }
            }

            public List<ICommand> SubCommands
            {
                get { return null; }
            }

            public string ToolbarName
            {
                get { return m_AceCommandAttribute.ToolbarName; }
            }

            #endregion ICommand Members
        }

        #endregion MethodBasedCommand
    }
}
