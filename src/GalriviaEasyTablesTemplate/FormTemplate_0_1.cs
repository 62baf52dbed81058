/*
 * Base form that carries a dictionary of InOutParams values between a caller and the form, and
 * lays out a status bar, a logo and a bottom panel with a Close button. The caller hands over the
 * dictionary through beforeRun or the InOutParam setter. The setter first stores it via
 * setInOutParam and then lets prepareInOutParam apply the readOnly and allowDrop entries.
 * Subclasses put their control enabling in checkAccessToControls, which runs each time ReadOnly is
 * set and again in beforeVisible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Galrivia.EasyTables.Template
{
    public class FormTemplate_0_1 : FormTemplate_0_0
    {
        private bool _ReadOnly = false;
        protected bool _allowDrop;
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.StatusBar statusBarMain;
        protected System.Windows.Forms.StatusBarPanel statusBarPanelMainLog;
        protected System.Windows.Forms.StatusBarPanel statusBarPanelMain2;
        protected System.Windows.Forms.PictureBox pictureBoxLogo;
        protected System.Windows.Forms.StatusBarPanel statusBarPanelMain3;
        public System.Windows.Forms.Panel panelBottom;
        public System.Windows.Forms.Button buttonClose;
        /// <summary>
        /// Starts as an empty dictionary, so addInOutParam and reads work before a caller supplies
        /// one.
        /// </summary>
        protected Dictionary<InOutParams, object> inOutParam = new Dictionary<InOutParams, object>();

        public FormTemplate_0_1()
        {
            InitializeComponent();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected virtual void setInOutParam(Dictionary<InOutParams, object> theInOutParam)
        {
            this.inOutParam = theInOutParam;            
        }

        /// <summary>
        /// prepareInOutParam reads through this getter, so the new dictionary must be stored before
        /// it runs.
        /// </summary>
        public Dictionary<InOutParams, object> InOutParam
        {
            get { return inOutParam; }
            set { 
                setInOutParam(value);                
                prepareInOutParam();
            }
        }

        /// <summary>
        /// Does nothing when inOutParam is null, and otherwise adds or overwrites the entry.
        /// </summary>
        protected void addInOutParam(InOutParams theParams, Object theValue)
        {
            if (inOutParam != null)
            {
                if (inOutParam.ContainsKey(theParams))
                    inOutParam[theParams] = theValue;
                else
                    inOutParam.Add(theParams, theValue);
            }
        }
        
        /// <summary>
        /// Missing keys leave the current values as they are. Present values must be bool, or the
        /// cast throws InvalidCastException.
        /// </summary>
        protected virtual void prepareInOutParam()
        {
            if (this.InOutParam.ContainsKey(InOutParams.readOnly))
                this.ReadOnly = (bool)InOutParam[InOutParams.readOnly];
            
            if (InOutParam.ContainsKey(InOutParams.allowDrop))
              this._allowDrop = (bool)InOutParam[InOutParams.allowDrop];

        }        

        private void statusBarMain_PanelClick(object sender, System.Windows.Forms.StatusBarPanelClickEventArgs e)
        {

        }

        protected override void afterLoad()
        {
            base.afterLoad();

        }

        protected override void beforeVisible()
        {
            base.beforeVisible();
            checkAccessToControls();
        }

        /// <summary>
        /// Applies the parameters through the InOutParam setter and then returns true.
        /// </summary>
        public virtual bool beforeRun(Dictionary<InOutParams, object> theInOutParams)
        {
            this.InOutParam = theInOutParams;
            return true;
        }

        private void buttonClose_Click_1(object sender, EventArgs e)
        {
            this.Close();
        }

        protected virtual bool ReadOnly
        {
            get { return this._ReadOnly; }
            // Setting the value, even to the one already held, reruns checkAccessToControls.
            set { this._ReadOnly = value;
                  checkAccessToControls();
            }
        }

        protected virtual void checkAccessToControls()
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the status bar with an owner-drawn log panel and two text panels, places the logo
        /// and bottom panel, and wires the Close button to buttonClose_Click_1. imageListMain comes
        /// from the base form and loads its images from this form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTemplate_0_1));
            this.statusBarMain = new System.Windows.Forms.StatusBar();
            this.statusBarPanelMainLog = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelMain2 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelMain3 = new System.Windows.Forms.StatusBarPanel();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMainLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListMain
            // 
            this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
            this.imageListMain.Images.SetKeyName(0, "DataContainer_NewRecordHS.png");
            this.imageListMain.Images.SetKeyName(1, "DataContainer_MoveFirstHS.png");
            this.imageListMain.Images.SetKeyName(2, "DataContainer_MoveLastHS.png");
            this.imageListMain.Images.SetKeyName(3, "DataContainer_MoveNextHS.png");
            this.imageListMain.Images.SetKeyName(4, "DataContainer_MovePreviousHS.png");
            this.imageListMain.Images.SetKeyName(5, "DataContainer_MoveFirsHS.png");
            this.imageListMain.Images.SetKeyName(6, "20.bmp");
            // 
            // statusBarMain
            // 
            this.statusBarMain.Location = new System.Drawing.Point(0, 251);
            this.statusBarMain.Name = "statusBarMain";
            this.statusBarMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelMainLog,
            this.statusBarPanelMain2,
            this.statusBarPanelMain3});
            this.statusBarMain.ShowPanels = true;
            this.statusBarMain.Size = new System.Drawing.Size(292, 22);
            this.statusBarMain.TabIndex = 1;
            this.statusBarMain.Text = "statusBarMain";
            this.statusBarMain.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.statusBarMain_PanelClick);
            // 
            // statusBarPanelMainLog
            // 
            this.statusBarPanelMainLog.Name = "statusBarPanelMainLog";
            this.statusBarPanelMainLog.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            this.statusBarPanelMainLog.Width = 70;
            // 
            // statusBarPanelMain2
            // 
            this.statusBarPanelMain2.Name = "statusBarPanelMain2";
            this.statusBarPanelMain2.Text = "statusBarPanelMain2";
            this.statusBarPanelMain2.Width = 150;
            // 
            // statusBarPanelMain3
            // 
            this.statusBarPanelMain3.Name = "statusBarPanelMain3";
            this.statusBarPanelMain3.Text = "statusBarPanelMain3";
            this.statusBarPanelMain3.Width = 2000;
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
            this.pictureBoxLogo.Location = new System.Drawing.Point(3, 256);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new System.Drawing.Size(64, 15);
            this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxLogo.TabIndex = 2;
            this.pictureBoxLogo.TabStop = false;
            // 
            // panelBottom
            // 
            this.panelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBottom.Controls.Add(this.buttonClose);
            this.panelBottom.Location = new System.Drawing.Point(3, 222);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(289, 28);
            this.panelBottom.TabIndex = 3;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(211, 3);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click_1);
            // 
            // FormTemplate_0_1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.statusBarMain);
            this.Name = "FormTemplate_0_1";
            this.Text = "FormTemplate_0_1";
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMainLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMain3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

    }
}
