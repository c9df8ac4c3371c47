/*
 * Part of the main window. It converts lasttimestamp to and from a 13-byte fixed-width text
 * buffer, and builds and disposes the maximized form and its main menu.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing;

namespace Bionic
{
    public partial class BionicWM : System.Windows.Forms.Form, PlayerListener
    {
        public void prepareLastTimeStamp() {
            String timestampstr = lasttimestamp + "";
            // Left-pads with spaces to exactly 13 characters, so 12345 becomes eight spaces
            // followed by 12345; longer text keeps only its first 13 characters.
            while (timestampstr.Length < 13) {
                timestampstr = " " + timestampstr;
            }
            for (int i = 0; i < 13; ++i) {
                lasttimestampbyte[i] = (sbyte)timestampstr[i];
            }
        }

        private void getLastTimeStamp() {
            String timestampstr = "";
            for (int i = 0; i < 13; ++i) {
                timestampstr += (char)lasttimestampbyte[i];
            }
            // Trim removes the padding before parsing, and text that is not a number resets the
            // value to 0.
            timestampstr = timestampstr.Trim();
            try {
                lasttimestamp = Int64.Parse(timestampstr);
            }
            catch (FormatException) {
                lasttimestamp = 0;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (mainMenu1 != null)
                mainMenu1.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SuspendLayout();
            // 
            // BionicWM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 220);
            this.Name = "BionicWM";
            this.Text = "Bionic Commando";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
    }
}
