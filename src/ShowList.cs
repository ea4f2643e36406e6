using System.Windows.Forms;

namespace WME
{
    public partial class ShowList : Form
    {
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Window for the progress list; it gets its size and title here, and nothing else is added
        /// at construction.
        /// </summary>
        public ShowList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes only the auto-run notice through AppendTextBox. GetList is not called from this
        /// constructor.
        /// </summary>
        private void GetList()
        {
            AppendTextBox("Running in Auto Run mode...");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            // 
            // ShowList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(632, 565);
            this.Name = "ShowList";
            this.Text = "ShowList";
        }
    }
}
