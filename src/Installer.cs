/*
 * Shows a fixed, centered dialog with a status label over a progress bar, updated through
 * ChangeLabelText and a handler meant for a worker's ProgressChanged event.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WebInstaller
{
    public class Installer : Form
    {
        private Label label1 = new Label();
        private ProgressBar progressBar1 = new ProgressBar();

        public Installer()
        {
            Text = "Installer";
            ClientSize = new Size(300, 70);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            label1.SetBounds(10, 10, 280, 20);
            progressBar1.SetBounds(10, 35, 280, 23);
            Controls.Add(label1);
            Controls.Add(progressBar1);
        }

        public void ChangeLabelText(string text)
        {
            label1.Text = text;
        }

        public void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The bar keeps its default 0–100 range, so a percentage outside it throws
            // ArgumentOutOfRangeException.
            progressBar1.Value = e.ProgressPercentage;
        }
    }
}
