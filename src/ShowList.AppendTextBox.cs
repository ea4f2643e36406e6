using System;
using System.Windows.Forms;

namespace WME
{
    public partial class ShowList
    {
        /// <summary>
        /// Adds the text as a new line to the window's list, as MainForm.AppendTextBox does; the
        /// list box is made on first use, since InitializeComponent adds no controls.
        /// </summary>
        public void AppendTextBox(string text)
        {
            if (this.Controls.Count == 0)
            {
                TextBox list = new TextBox();
                list.Multiline = true;
                list.ReadOnly = true;
                list.ScrollBars = ScrollBars.Vertical;
                list.Dock = DockStyle.Fill;
                this.Controls.Add(list);
            }
            TextBox listBox = (TextBox)this.Controls[0];
            listBox.Text = listBox.Text + text + Environment.NewLine;
            listBox.SelectionStart = listBox.Text.Length;
            listBox.ScrollToCaret();
        }
    }
}
