using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Solvelin.Ace.Util;

namespace Solvelin.Ace
{
    /// <summary>
    /// A command that calls a method, by name, on an object with fixed parameters. It may hold
    /// sub-commands; with no method name it only groups them. It cannot be undone.
    /// </summary>
    public class AceSimpleCommand : ICommand
    {
        #region Fields

        private string m_Caption;
        private Image m_Image;
        private string m_ImageLocation;
        private object m_Object;
        private string m_MethodName;
        private object[] m_Parameters;
        private bool m_Enabled = true;
        private bool m_Visible = true;
        private List<ICommand> m_SubCommands = new List<ICommand>();

        #endregion

        #region Constructors

        protected AceSimpleCommand()
        {
        }

        public AceSimpleCommand(string caption, Image image)
        {
            m_Caption = caption;
            m_Image = image;
        }

        public AceSimpleCommand(string caption, Image image, object obj, string methodName, params object[] parameters)
            : this(caption, image)
        {
            m_Object = obj;
            m_MethodName = methodName;
            m_Parameters = parameters;
        }

        /// <summary>
        /// The image is loaded from a location. The last argument is the parameter list: null for
        /// none, an object[] for several, any other value for one (it is typed object, not
        /// params, so that calls passing a null image and an object[] pick the Image overload).
        /// </summary>
        public AceSimpleCommand(string caption, string imageLocation, object obj, string methodName, object parameters)
            : this(caption, LoadImage(imageLocation), obj, methodName,
                   parameters == null ? new object[0] : (parameters as object[] ?? new object[] { parameters }))
        {
            m_ImageLocation = imageLocation;
        }

        private static Image LoadImage(string location)
        {
            if (string.IsNullOrEmpty(location))
                return null;
            try
            {
                return ImageLoader.Load(location);
            }
            catch (Exception e)
            {
                Lanralin.Logger.WriteInfo("Cannot load image from location {0}. {1}.", location, e.Message);
                return ImageLoader.DefaultImage;
            }
        }

        #endregion

        #region Properties

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler EnabledChanged;

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                if (m_Visible == value)
                    return;
                m_Visible = value;
                if (VisibleChanged != null)
                    VisibleChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler VisibleChanged;

        public string Caption
        {
            get { return m_Caption; }
            set { m_Caption = value; }
        }

        public Image Image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }

        /// <summary>The arguments the method is called with.</summary>
        public object[] Parameters
        {
            get { return m_Parameters; }
            set { m_Parameters = value; }
        }

        public List<ICommand> SubCommands
        {
            get { return m_SubCommands; }
        }

        /// <summary>The toolbar the command is placed on; null for none.</summary>
        public string ToolbarName { get; set; }

        public bool CanUndo
        {
            get { return false; }
        }

        #endregion

        #region Methods

        public void AddSubCommand(ICommand command)
        {
            if (command == null)
                throw new AceNullParameterException("command");
            m_SubCommands.Add(command);
        }

        /// <summary>
        /// Calls the method (public or not, of the object's class, a base class or an interface
        /// it implements) whose parameters accept Parameters. Nothing is called when the command
        /// has no object or method name; a method that is not found throws MissingMethodException.
        /// </summary>
        public virtual void Execute()
        {
            if (m_Object == null || string.IsNullOrEmpty(m_MethodName))
                return;
            object[] args = m_Parameters ?? new object[0];
            MethodInfo method = FindMethod(m_Object.GetType(), args);
            if (method == null)
                throw new MissingMethodException(m_Object.GetType().FullName, m_MethodName);
            method.Invoke(method.IsStatic ? null : m_Object, args);
        }

        private MethodInfo FindMethod(Type type, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            List<Type> types = new List<Type>();
            for (Type t = type; t != null; t = t.BaseType)
                types.Add(t);
            types.AddRange(type.GetInterfaces());
            foreach (Type t in types)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name == m_MethodName && Accepts(method.GetParameters(), args))
                        return method;
                }
            }
            return null;
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
                return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? (type.IsValueType && Nullable.GetUnderlyingType(type) == null) : !type.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The command only calls a method, which has no inverse (CanUndo is false).
        /// </summary>
        public void UnExecute()
        {
            throw new NotSupportedException("The command '" + m_Caption + "' cannot be undone");
        }

        /// <summary>
        /// Reloads the image (after a skin change) from the location it was given by, or else
        /// from the location the image loader recorded in its Tag.
        /// </summary>
        public virtual void RefreshImage()
        {
            string location = m_ImageLocation;
            if (string.IsNullOrEmpty(location) && m_Image != null)
                location = m_Image.Tag as string;
            if (!string.IsNullOrEmpty(location))
                m_Image = LoadImage(location);
        }

        #endregion
    }
}
