using System;

namespace Lanralin.UI.Design
{
    /// <summary>
    /// How many class levels, from the marked class up its base classes, are searched for
    /// properties (Solvelin.Ace.Util.Reflection.GetProperties): 0 is the class alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DiscoveryLevelAttribute : Attribute
    {
        private readonly int m_Level;

        public DiscoveryLevelAttribute(int level)
        {
            m_Level = level;
        }

        public int Level
        {
            get { return m_Level; }
        }

        /// <summary>The level declared on t or its base classes; every level when none is.</summary>
        public static int GetLevel(Type t)
        {
            DiscoveryLevelAttribute a = t == null ? null : (DiscoveryLevelAttribute)GetCustomAttribute(t, typeof(DiscoveryLevelAttribute), true);
            return a == null ? int.MaxValue : a.Level;
        }
    }
}
