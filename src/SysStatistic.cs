/*
 * Lists the full name of every assembly loaded in the current application domain, filled once when
 * the control is constructed.
 */
using System;
using System.Windows.Forms;

using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;

using Solvelin.Ace;
using Solvelin.Ace.ApplicationServices;
using Solvelin.Ace.Data;

namespace Solvelin.Ace.UI
{
    [IxnelixControlAttribute("מצב מערכת", "מצב מערכת", "", IxnelixControlUsage.None)]
    [TypeConverterAttribute(typeof(IxnelixControlTypeConverter))]
    public partial class SysStatistic : Solvelin.Ace.UI.IxnelixControlBase
    {
        public SysStatistic()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the list box is created there.
            GetLoadedAssemlbies();
        }

        
        private void GetLoadedAssemlbies()
        {
            // Clearing first means a repeated call replaces the entries instead of duplicating
            // them.
            m_AssembliesList.Items.Clear();

            AppDomain currentDomain = AppDomain.CurrentDomain;
            // This is a snapshot at call time; assemblies loaded later do not appear.
            Assembly[] assems = currentDomain.GetAssemblies();

            string assemInfo;

            foreach (Assembly assem in assems)
            {
                assemInfo = String.Format("{0}", assem.FullName);
                m_AssembliesList.Items.Add(assemInfo);
            }
        }



    }
}
