// Stand-in for DevExpress.Xpf.Editors: a text editor that is a WPF TextBox raising EditValueChanged.
using System;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : EventArgs
    {
        public EditValueChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            TextChanged += (s, e) => EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(Text));
        }

        public event EventHandler<EditValueChangedEventArgs> EditValueChanged;
    }
}
