namespace Infragistics.Win { }
