/*
 * Attribute placed on classes or properties to name an AcePropertyPage subclass. The constructor
 * throws AceException for null or for any type that cannot be assigned to AcePropertyPage, so
 * AcePropertyPageType always holds a page type.
 */
using System;
using Lanralin;
using VisualHint.SmartPropertyGrid;

namespace Solvelin.Ace.UI
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class AcePropertyPageAttribute : Attribute
    {
        #region Members

        private readonly Type m_AcePropertyPageType;

        #endregion

        #region CTOR

        public AcePropertyPageAttribute(Type acePropertyPageType)
        {
            if (acePropertyPageType == null)
                throw new AceException("acePropertyPageType shouldn't be null.");
            if (!typeof(AcePropertyPage).IsAssignableFrom(acePropertyPageType))
                throw new AceException("{0} is not an AcePropertyPage.", acePropertyPageType.FullName);
            m_AcePropertyPageType = acePropertyPageType;
        }

        #endregion

        #region Properties

        public Type AcePropertyPageType
        {
            get { return m_AcePropertyPageType; }
        }

        #endregion
    }
}
