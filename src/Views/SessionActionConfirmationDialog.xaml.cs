/*
 * Code-behind for a DevExpress confirmation window that does nothing beyond loading its
 * XAML-defined content.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace Brimerel.MIP.UI.SessionBrowserModule.Views
{
	public partial class SessionActionConfirmationDialog : DXWindow
	{
		public SessionActionConfirmationDialog()
		{
			InitializeComponent();
		}
	}
}
