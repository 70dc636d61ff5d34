/*
 * A marker attribute with no data, allowed only on properties.
 */
using System;
using System.Drawing.Design;

namespace Solvelin.Ace.UI
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TabDataAttribute : Attribute
    {
        public TabDataAttribute()
        {
        }
    }
}
