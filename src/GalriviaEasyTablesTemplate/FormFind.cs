/*
 * FormFind is a single find dialog driven through static members. startFind creates and shows one
 * instance, or shows the open one again, and stores the caller's start and stop callbacks, column
 * and position. A Find click passes the trimmed text, the stored column and position and the three
 * option checkboxes to the start callback, then disables the button. The searcher answers through
 * nextFind, which re-enables the button and stores the new position for the next click. stopFind
 * or a user close ends the session; loadIni and saveIni keep the options and search history
 * between sessions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using Galrivia.EasyTables.Util;

namespace Galrivia.EasyTables.Template
{
    /// <summary>
    /// Single shared find dialog; the static members keep at most one instance open and route
    /// searches to the caller's callbacks.
    /// </summary>
    public class FormFind : FormTemplate_0_1
    {
        /// <summary>
        /// The one shared instance; only stopFind clears it, so after a user close it still points
        /// at the closed form until startFind replaces it.
        /// </summary>
        protected static FormFind formFind = null;
        /// <summary>
        /// Tracks whether formFind is open; the FormClosed handler resets it, so closing the window
        /// by the user also allows a fresh instance next time.
        /// </summary>
        protected static bool IsValid = false;
        protected StartFindEventHandler startFindEvent;
        protected EventHandler stopFindEvent;

        /// <summary>
        /// ColumnIndex and Position are passed to the start callback on every Find click; nextFind
        /// overwrites Position, so each click continues from where the last search stopped.
        /// </summary>
        protected int ColumnIndex;
        protected int Position;

        public delegate void StartFindEventHandler(Object sender, String theTextToFind, int theColumnIndex,
                                                     int thePosition, bool theMatchCase, bool theMatchWholeWord, bool theSearchUp);

        public static void startFind(String theCaption, int theColumnIndex, int theStartPosition, StartFindEventHandler theStartFindEvent, EventHandler theStopFindEvent)
        {
            // Caption, column, position and callbacks are taken only when a new dialog is created;
            // while one is open these arguments are ignored and the old ones stay.
            if (!IsValid)
            {
                formFind = new FormFind();
                IsValid = true;

                formFind.startFindEvent = theStartFindEvent;
                formFind.stopFindEvent = theStopFindEvent;
                formFind.Text = theCaption;
                formFind.ColumnIndex = theColumnIndex;
                formFind.Position = theStartPosition;
                formFind.Show();
            }
            else
            {
                // Visible is set rather than creating a new form, so the dialog returns with its
                // earlier text, history and options intact.
                formFind.Visible = true;
            }

            // Re-enabled on every call because a find click disables the button until the search
            // reports back.
            formFind.buttonFind.Enabled = true;
        }

        /// <summary>
        /// Closing an open form raises FormClosed, which calls the stop callback before the
        /// instance is disposed and the reference dropped; IsValid is reset even when no instance
        /// exists.
        /// </summary>
        public static void stopFind()
        {
            if (formFind != null)
            {
                formFind.Close();
                formFind.Dispose();
                formFind = null;
            }
            IsValid = false;
        }

        /// <summary>
        /// Called by the searcher when a step finishes; position 0 is treated as having wrapped to
        /// the end of the search.
        /// </summary>
        public static void nextFind(int thePosition)
        {
            if (IsValid)
            {
                if (formFind != null)
                {
                    if (thePosition == 0)
                    {
                        MessageBox.Show("Find reached the ending point of the search." +
                                        "");

                    }
                    formFind.buttonFind.Enabled = true;
                    // Stored so the next Find click starts from the point the searcher reported,
                    // for example 0 after wrapping.
                    formFind.Position = thePosition;
                }
            }
        }

        /// <summary>
        /// The two inherited status bar panels are cleared, leaving only the log panel with text.
        /// </summary>
        public FormFind()
            : base()
        {
            InitializeComponent();
            statusBarPanelMain2.Text = "";
            statusBarPanelMain3.Text = "";
        }

        /// <summary>
        /// Each option falls back to its current value when the dictionary has no entry, so on
        /// first use whole word is on and the other two are off, as set in InitializeComponent.
        /// </summary>
        protected override void loadIni(Dictionary<string, string> theDictionary)
        {
            base.loadIni(theDictionary);
            // Settings are keyed by the checkbox Name, so renaming a control in the designer makes
            // the saved value unreachable.
            checkBoxMatchCase.Checked = Util.Util.getTuningFromDictionary(theDictionary, this.checkBoxMatchCase.Name, checkBoxMatchCase.Checked);
            checkBoxWholeWord.Checked = Util.Util.getTuningFromDictionary(theDictionary, this.checkBoxWholeWord.Name, checkBoxWholeWord.Checked);
            checkBoxSearchUp.Checked = Util.Util.getTuningFromDictionary(theDictionary, this.checkBoxSearchUp.Name, checkBoxSearchUp.Checked);
            String tmp;
            // Restores up to MaxDropDownItems recent searches; empty slots are skipped, so saved
            // gaps close up.
            for (int i = 0; i < this.comboBoxFind.MaxDropDownItems; i++)
            {
                tmp = Util.Util.getTuningFromDictionary(theDictionary, String.Format("ComboBoxFind_{0}", i));
                if (!string.IsNullOrEmpty(tmp))
                {
                    comboBoxFind.Items.Add(tmp);
                }
            }
        }

        /// <summary>
        /// Uses the same keys as loadIni, the checkbox names and ComboBoxFind_0 upward, so values
        /// read back into the same controls.
        /// </summary>
        protected override void saveIni(Dictionary<string, string> theDictionary)
        {
            base.saveIni(theDictionary);
            Util.Util.setTuningToDictionary(theDictionary, this.checkBoxMatchCase.Name, checkBoxMatchCase.Checked);
            Util.Util.setTuningToDictionary(theDictionary, this.checkBoxWholeWord.Name, checkBoxWholeWord.Checked);
            Util.Util.setTuningToDictionary(theDictionary, this.checkBoxSearchUp.Name, checkBoxSearchUp.Checked);
            // Only the first MaxDropDownItems entries are written; slots past the current item
            // count are left as they were in the dictionary.
            for (int i = 0; i < this.comboBoxFind.MaxDropDownItems; i++)
            {
                if (i < this.comboBoxFind.Items.Count)
                {
                    // The cast holds because loadIni and buttonFind_Click only ever add strings to
                    // the list.
                    Util.Util.setTuningToDictionary(theDictionary, String.Format("ComboBoxFind_{0}", i), (String)comboBoxFind.Items[i]);
                }
            }
        }

        /// <summary>
        /// Runs on every close, whether from stopFind or the user, so the caller learns the search
        /// has ended either way.
        /// </summary>
        private void FormFind_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The sender passed to the stop callback is the boxed integer 123, not this form.
            if (stopFindEvent != null) { stopFindEvent(123, null); }
            IsValid = false;
        }

        private void buttonFind_Click(object sender, EventArgs e)
        {
            // Whitespace-only input counts as nothing to find, as the search uses the trimmed text.
            if (string.IsNullOrWhiteSpace(this.comboBoxFind.Text))
            {
                System.Windows.Forms.MessageBox.Show("Nothing to find!");
                return;
            }
            string textToFind = this.comboBoxFind.Text.Trim();
            // Adds each new search term to the history once, at the top, so the most recent ones
            // are the ones saveIni keeps; Contains compares case-sensitively, so "Name" and
            // "name" are both kept.
            if (!this.comboBoxFind.Items.Contains(textToFind))
            {
                this.comboBoxFind.Items.Insert(0, textToFind);
            }
            // Disabled until nextFind or startFind re-enables it, so a second click cannot start
            // an overlapping search.
            this.buttonFind.Enabled = false;
            // With no start callback the button stays disabled until startFind or nextFind turns
            // it back on.
            if (startFindEvent != null)
            {
                startFindEvent(this, textToFind, this.ColumnIndex, this.Position,
                               this.checkBoxMatchCase.Checked, this.checkBoxWholeWord.Checked, this.checkBoxSearchUp.Checked);
            }


        }

        private void comboBoxFind_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void statusBarMain_PanelClick(object sender, StatusBarPanelClickEventArgs e)
        {

        }

        #region Designer
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxFind;
        private System.Windows.Forms.GroupBox groupBoxOptions;
        private System.Windows.Forms.CheckBox checkBoxWholeWord;
        private System.Windows.Forms.CheckBox checkBoxMatchCase;
        private System.Windows.Forms.Button buttonFind;
        private System.Windows.Forms.CheckBox checkBoxSearchUp;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Creates the find controls and adds them to the inherited layout; most text, size and
        /// position values come from the form's resource file through ApplyResources. The form
        /// stays on top with no taskbar entry or icon, and the Find button sits in the inherited
        /// bottom panel beside the close button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFind));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxFind = new System.Windows.Forms.ComboBox();
            this.groupBoxOptions = new System.Windows.Forms.GroupBox();
            this.checkBoxSearchUp = new System.Windows.Forms.CheckBox();
            this.checkBoxWholeWord = new System.Windows.Forms.CheckBox();
            this.checkBoxMatchCase = new System.Windows.Forms.CheckBox();
            this.buttonFind = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMainLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain3)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.groupBoxOptions.SuspendLayout();
            this.SuspendLayout();
            //
            // statusBarMain
            //
            resources.ApplyResources(this.statusBarMain, "statusBarMain");
            this.statusBarMain.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.statusBarMain_PanelClick);
            // 
            // pictureBoxLogo
            // 
            resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonFind);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Controls.SetChildIndex(this.buttonFind, 0);
            this.panelBottom.Controls.SetChildIndex(this.buttonClose, 0);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
            this.imageListMain.Images.SetKeyName(0, "DataContainer_NewRecordHS.png");
            this.imageListMain.Images.SetKeyName(1, "DataContainer_MoveFirstHS.png");
            this.imageListMain.Images.SetKeyName(2, "DataContainer_MoveLastHS.png");
            this.imageListMain.Images.SetKeyName(3, "DataContainer_MoveNextHS.png");
            this.imageListMain.Images.SetKeyName(4, "DataContainer_MovePreviousHS.png");
            this.imageListMain.Images.SetKeyName(5, "DataContainer_MoveFirsHS.png");
            this.imageListMain.Images.SetKeyName(6, "20.bmp");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxFind
            // 
            resources.ApplyResources(this.comboBoxFind, "comboBoxFind");
            this.comboBoxFind.FormattingEnabled = true;
            this.comboBoxFind.Name = "comboBoxFind";
            this.comboBoxFind.SelectedIndexChanged += new System.EventHandler(this.comboBoxFind_SelectedIndexChanged);
            // 
            // groupBoxOptions
            // 
            resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
            this.groupBoxOptions.Controls.Add(this.checkBoxSearchUp);
            this.groupBoxOptions.Controls.Add(this.checkBoxWholeWord);
            this.groupBoxOptions.Controls.Add(this.checkBoxMatchCase);
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.TabStop = false;
            // 
            // checkBoxSearchUp
            // 
            resources.ApplyResources(this.checkBoxSearchUp, "checkBoxSearchUp");
            this.checkBoxSearchUp.Name = "checkBoxSearchUp";
            this.checkBoxSearchUp.UseVisualStyleBackColor = true;
            // 
            // checkBoxWholeWord
            // 
            resources.ApplyResources(this.checkBoxWholeWord, "checkBoxWholeWord");
            this.checkBoxWholeWord.Checked = true;
            this.checkBoxWholeWord.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxWholeWord.Name = "checkBoxWholeWord";
            this.checkBoxWholeWord.UseVisualStyleBackColor = true;
            // 
            // checkBoxMatchCase
            // 
            resources.ApplyResources(this.checkBoxMatchCase, "checkBoxMatchCase");
            this.checkBoxMatchCase.Name = "checkBoxMatchCase";
            this.checkBoxMatchCase.UseVisualStyleBackColor = true;
            // 
            // buttonFind
            // 
            resources.ApplyResources(this.buttonFind, "buttonFind");
            this.buttonFind.Name = "buttonFind";
            this.buttonFind.UseVisualStyleBackColor = true;
            this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
            // 
            // FormFind
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxFind);
            this.Controls.Add(this.groupBoxOptions);
            this.Name = "FormFind";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosed += new FormClosedEventHandler(FormFind_FormClosed);
            this.Controls.SetChildIndex(this.groupBoxOptions, 0);
            this.Controls.SetChildIndex(this.comboBoxFind, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.statusBarMain, 0);
            this.Controls.SetChildIndex(this.pictureBoxLogo, 0);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMainLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain3)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion




    }
}
