using System;
using System.Collections.Generic;
using System.Reflection;

namespace Solvelin.Ace
{
    /// <summary>
    /// Facts about the running environment.
    /// </summary>
    public class AceEnvironment
    {
        private static readonly AceEnvironment m_Instance = new AceEnvironment();

        public static AceEnvironment Instance
        {
            get { return m_Instance; }
        }

        /// <summary>The assemblies loaded in the current application domain.</summary>
        public IEnumerable<Assembly> LoadedAssemblies
        {
            get { return AppDomain.CurrentDomain.GetAssemblies(); }
        }

        /// <summary>True on Windows XP (NT 5.1) or later.</summary>
        public bool XpOrHigher
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version >= new Version(5, 1);
            }
        }
    }

    public static class AceAssembly
    {
        /// <summary>
        /// True for this program's assembly and for assemblies built against it (which may hold
        /// workspace controls).
        /// </summary>
        public static bool IsAceAssembly(Assembly a)
        {
            if (a == null)
                return false;
            Assembly own = typeof(AceAssembly).Assembly;
            if (a == own)
                return true;
            string ownName = own.GetName().Name;
            foreach (AssemblyName reference in a.GetReferencedAssemblies())
            {
                if (reference.Name == ownName)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Finds types by full name in the loaded assemblies and creates objects of them.
    /// </summary>
    public class AceObjectsCreator
    {
        private static Dictionary<string, Type> m_Types = new Dictionary<string, Type>();

        /// <summary>
        /// The type with the given full name; throws TypeLoadException when no loaded assembly
        /// has it.
        /// </summary>
        public static Type GetType(string fullTypeName)
        {
            if (string.IsNullOrEmpty(fullTypeName))
                throw new AceNullParameterException("fullTypeName");
            Type type;
            if (m_Types.TryGetValue(fullTypeName, out type))
                return type;
            type = Type.GetType(fullTypeName);
            foreach (Assembly a in AceEnvironment.Instance.LoadedAssemblies)
            {
                if (type != null)
                    break;
                type = a.GetType(fullTypeName);
            }
            if (type == null)
                throw new TypeLoadException("Type " + fullTypeName + " was not found in the loaded assemblies");
            m_Types[fullTypeName] = type;
            return type;
        }

        /// <summary>
        /// A new object of the named type made by its parameterless constructor (public or not);
        /// null when the type is not an IIxnelixObject.
        /// </summary>
        public static IIxnelixObject Create(string fullTypeName)
        {
            return Activator.CreateInstance(GetType(fullTypeName), true) as IIxnelixObject;
        }
    }

    public static class AceLogger
    {
        public static void WriteCriticalError(string message)
        {
            Lanralin.Logger.WriteError("{0}", message);
        }
    }

    public class AceNullParameterException : ArgumentNullException
    {
        public AceNullParameterException(string paramName) : base(paramName)
        {
        }
    }
}
