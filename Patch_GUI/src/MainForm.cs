/*
 * Presents a small window that drives setup and removal through the static Logic class and follows
 * its progress through private window messages. The constructor gives Logic the window handle and
 * exits if either of two path checks fails. It then sets Logic.GameType from which file exists and
 * calls Logic.Check. WndProc maps each private message id to a state of the info label and the two
 * buttons, and the error ids show a message box and end the process.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Patch_GUI
{
    public class MainForm : Form
    {
        /// <summary>
        /// Private message ids WndProc matches on; each must stay distinct and equal the value
        /// Logic sends to form_handler.
        /// </summary>
        public const int FORM_MSG_DLL_BROKEN=0xff00;
        public const int FORM_MSG_CHECK_START=0xff01;
        public const int FORM_MSG_CHECK_SETUP=0xff02;
        public const int FORM_MSG_CHECK_UNSTALL=0xff03;
        public const int FORM_MSG_SETUP_START=0xff04;
        public const int FORM_MSG_SETUP_END=0xff05;
        public const int FORM_MSG_UNSTALL_START=0xff06;
        public const int FORM_MSG_UNSTALL_END=0xff07;
        public const int FORM_MSG_DLL_CLASS_NOT_FOUND=0xff08;
        public const int FORM_MSG_DLL_METHOD_NOT_FOUND=0xff09;

        /// <summary>
        /// The order matters: the handle must reach Logic before Check runs, and GameType must be
        /// set before Check, which reads the game it targets.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            // Reading Handle creates the window now, so the messages Logic sends during Check()
            // below already have a target window.
            Logic.form_handler = Handle;

            //ensure ctl of Higurashi
            if (!File.Exists(StringTable.Get(0)) && !File.Exists(StringTable.Get(34)))
            {
                // Environment.Exit ends the whole process from inside the constructor, so the form
                // is never shown when a required path is missing.
                System.Windows.Forms.MessageBox.Show(SenRes.GameDirectoryError);
                Environment.Exit(0);
                return;
            }

            //ensure SenResource directory exists
            if(!Directory.Exists(StringTable.Get(52)))
            {
                System.Windows.Forms.MessageBox.Show(SenRes.SenResNotFoundError);
                Environment.Exit(0);
                return;
            }

            //find game version
            if(File.Exists(StringTable.Get(34)))
            {
                // A file at the second path wins even if the first also exists, so GameType is 0
                // only when the first path alone is present.
                Logic.GameType = 1;
            }
            else
            {
                Logic.GameType = 0;
            }

            //check
            Logic.Check();
        }

        private void btn_setup_Click(object sender, EventArgs e)
        {
            // Disabled at once so a second click cannot start another setup before SETUP_START
            // arrives.
            btn_setup.Enabled = false;
            // Only messages sent back by Logic re-enable a button; nothing in this handler does.
            Logic.Setup();
        }

        private void btn_unstall_Click(object sender, EventArgs e)
        {
            // Disabled at once so a second click cannot start another removal before UNSTALL_START
            // arrives.
            btn_unstall.Enabled = false;
            Logic.Unstall();
        }
        /// <summary>
        /// Every private id is handled after base.WndProc, so standard messages such as painting
        /// and closing keep their normal behaviour.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The base handler runs first, so these cases only add behaviour for the private ids
            // declared above and never replace standard message handling.
            switch(m.Msg)
            {
                // A broken library is fatal; the process exits after the message box closes.
                case FORM_MSG_DLL_BROKEN:
                    System.Windows.Forms.MessageBox.Show(SenRes.GameDllBroken);
                    Environment.Exit(0);
                    break;
                    
                //check
                case FORM_MSG_CHECK_START:
                    // Each START case shows Label_Info and disables both buttons, so no second
                    // operation can begin while one is reported as running.
                    Label_Info.Text = SenRes.CheckGameDirectory;
                    Label_Info.Visible = true;
                    btn_setup.Enabled = false;
                    btn_unstall.Enabled = false;
                    break;

                //check setup
                case FORM_MSG_CHECK_SETUP:
                    // The check result leaves exactly one button enabled: CHECK_SETUP enables
                    // setup, and CHECK_UNSTALL enables removal.
                    Label_Info.Visible = false;
                    btn_setup.Enabled = true;
                    btn_unstall.Enabled = false;
                    break;

                //check unstall
                case FORM_MSG_CHECK_UNSTALL:
                    Label_Info.Visible = false;
                    btn_setup.Enabled = false;
                    btn_unstall.Enabled = true;
                    break;

                //pre-setup
                case FORM_MSG_SETUP_START:
                    Label_Info.Text = SenRes.MeldeRiaSetup;
                    Label_Info.Visible = true;
                    btn_setup.Enabled = false;
                    btn_unstall.Enabled = false;
                    break;

                //post-setup
                case FORM_MSG_SETUP_END:
                    // After a successful setup, removal is the only action offered, which mirrors
                    // the state CHECK_UNSTALL sets.
                    Label_Info.Visible = false;
                    btn_setup.Enabled = false;
                    btn_unstall.Enabled = true;
                    System.Windows.Forms.MessageBox.Show(SenRes.MeldeRiaSetupSuccess);
                    break;


                //pre-unstall
                case FORM_MSG_UNSTALL_START:
                    Label_Info.Text = SenRes.MeldeRiaUnstall;
                    Label_Info.Visible = true;
                    btn_setup.Enabled = false;
                    btn_unstall.Enabled = false;
                    break;

                //post-unstall
                case FORM_MSG_UNSTALL_END:
                    // After removal, the form returns to the same state as CHECK_SETUP.
                    Label_Info.Visible = false;
                    btn_setup.Enabled = true;
                    btn_unstall.Enabled = false;
                    System.Windows.Forms.MessageBox.Show(SenRes.MeldeRiaUnstallSuccess);
                    break;

                //error
                case FORM_MSG_DLL_CLASS_NOT_FOUND:
                    // Logic.not_found_class must be set before this message arrives, since the
                    // form reads it only here and then exits.
                    System.Windows.Forms.MessageBox.Show(string.Format(SenRes.ClassNotFound, Logic.not_found_class));
                    Environment.Exit(0);
                    break;

                case FORM_MSG_DLL_METHOD_NOT_FOUND:
                    // This reads Logic.not_found_method in the same way the class case reads
                    // not_found_class, so Logic must set it before sending this id.
                    System.Windows.Forms.MessageBox.Show(string.Format(SenRes.MethodNotFound, Logic.not_found_method));
                    Environment.Exit(0);
                    break;
            }
        }

        /// <summary>
        /// Disposes the designer container only during explicit disposal and when it exists, then
        /// lets the base form release the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Label_Info spans x 90 to 390 and y 90 to 165, which covers both buttons (x 101 to 191
        /// and 300 to 390, y 102 to 152). It is added to Controls first, which puts it on top, so
        /// showing it hides the buttons while a check or operation runs.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.btn_setup = new System.Windows.Forms.Button();
            this.btn_unstall = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.Label_Info = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btn_setup
            // 
            this.btn_setup.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.btn_setup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_setup.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.btn_setup.Location = new System.Drawing.Point(101, 102);
            this.btn_setup.Name = StringTable.Get(70);
            this.btn_setup.Size = new System.Drawing.Size(90, 50);
            this.btn_setup.TabIndex = 0;
            this.btn_setup.Text = StringTable.Get(92);
            this.btn_setup.UseVisualStyleBackColor = false;
            this.btn_setup.Click += new System.EventHandler(this.btn_setup_Click);
            // 
            // btn_unstall
            // 
            this.btn_unstall.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.btn_unstall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_unstall.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.btn_unstall.Location = new System.Drawing.Point(300, 102);
            this.btn_unstall.Name = StringTable.Get(100);
            this.btn_unstall.Size = new System.Drawing.Size(90, 50);
            this.btn_unstall.TabIndex = 1;
            this.btn_unstall.Text = StringTable.Get(126);
            this.btn_unstall.UseVisualStyleBackColor = false;
            this.btn_unstall.Click += new System.EventHandler(this.btn_unstall_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font(StringTable.Get(134), 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Yellow;
            this.label1.Location = new System.Drawing.Point(320, 221);
            this.label1.Name = StringTable.Get(150);
            this.label1.Size = new System.Drawing.Size(8, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = StringTable.Get(166);
            // 
            // Label_Info
            // 
            this.Label_Info.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Label_Info.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Label_Info.Font = new System.Drawing.Font(StringTable.Get(174), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Label_Info.Location = new System.Drawing.Point(90, 90);
            this.Label_Info.Name = StringTable.Get(208);
            this.Label_Info.Size = new System.Drawing.Size(300, 75);
            this.Label_Info.TabIndex = 4;
            this.Label_Info.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Label_Info.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Patch_GUI.Properties.Resources.BackgroundImage;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(484, 262);
            this.Controls.Add(this.Label_Info);
            this.Controls.Add(this.btn_unstall);
            this.Controls.Add(this.btn_setup);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.Get(232))));
            this.MaximizeBox = false;
            this.Name = StringTable.Get(256);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = StringTable.Get(276);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components;
        private Button btn_setup;
        private Button btn_unstall;
        private Label label1;
        private Label Label_Info;
    }
}
