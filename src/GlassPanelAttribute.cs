/*
 * Empty marker attribute for classes, carrying no data or members.
 */
using System;

namespace Solvelin.Ace.UI {
    [AttributeUsage(AttributeTargets.Class)]
    public class GlassPanelAttribute :Attribute {
        public GlassPanelAttribute() {
        }
    }
}
