/*
 * A base Windows Form that stores its own size and the tuning of each DataGridView it contains,
 * under a key that defaults to the runtime type name. On Load, outside the designer, afterLoad
 * calls loadIni, which loads that key through TuningSaver and applies form size, then walks the
 * control tree to apply grid tuning. On FormClosed, saveIni fills the same dictionary the same way
 * and then saves it. Subclasses override the virtual hooks to change the key or what is stored.
 * Load and save errors are shown in a message box and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrivia.EasyTables.Util;

namespace Galrivia.EasyTables.Template {
	public class FormTemplate_0_0: Form {
		private IContainer components;
		public ImageList imageListMain;

		public FormTemplate_0_0() {
			InitializeComponent();
		}

		void FormTemplate00_FormClosed(object sender, FormClosedEventArgs e) {
			saveIni();
		}

		public bool isRuntimeMode() {
			// A null Site means no designer hosts the form, so it counts as runtime.
			return Site == null || !Site.DesignMode;
		}

		protected virtual string getLoadSaveIniName() {
			// Two forms with the same type name share one stored key.
			return GetType().Name;
		}

		public void loadIni() {
			try {
				TuningSaver.Load(getLoadSaveIniName());
				// Load runs before getDictionary, so the dictionary already holds the stored
				// values.
				loadIni(TuningSaver.getDictionary(getLoadSaveIniName()));
			} catch (Exception e) {
				MessageBox.Show(e.StackTrace + "\n\n" + e.Message);
			}
		}

		protected virtual void loadIniForGrid(object theGrid) {
			DataGridView theDataGridView = theGrid as DataGridView;
			if (theDataGridView != null) {
				Util.Util.gridTuningFromDictionary(theDataGridView, TuningSaver.getDictionary(getLoadSaveIniName()));
			}
		}

		public void saveIni() {
			try {
				// This is the reverse of loading: the dictionary is filled first, then saved.
				saveIni(TuningSaver.getDictionary(getLoadSaveIniName()));
				TuningSaver.Save(getLoadSaveIniName());
			} catch (Exception e) {
				MessageBox.Show(e.StackTrace + "\n\n" + e.Message);
			}
		}

		protected virtual void loadIniForControl(Dictionary<String,String> theDictionary, Control theControl) {
			foreach (Control aControl in theControl.Controls) {
				// Recursing first reaches grids nested in panels or tabs at any depth.
				loadIniForControl(theDictionary, aControl);
				DataGridView theDataGridView = aControl as DataGridView;
				if (theDataGridView != null) {
					Util.Util.gridTuningFromDictionary(theDataGridView, theDictionary);
				}
			}
		}

		protected virtual void saveIniForControl(Dictionary<String,String> theDictionary, Control theControl) {
			foreach (Control aControl in theControl.Controls) {
				saveIniForControl(theDictionary, aControl);
				DataGridView theDataGridView = aControl as DataGridView;
				if (theDataGridView != null) {
					Util.Util.gridTuningToDictionary(theDataGridView, theDictionary);
				}
			}
		}
		
		protected virtual void saveIniForGrid(object theGrid) {
			DataGridView theDataGridView = theGrid as DataGridView;
			if (theDataGridView != null) {
				Util.Util.gridTuningToDictionary(theDataGridView, TuningSaver.getDictionary(getLoadSaveIniName()));
			}
		}

		protected virtual void loadIni(Dictionary<String,String> theDictionary) {
			Util.Util.formSizeFromDictionary(this, theDictionary);
			loadIniForControl(theDictionary, this);
		}

		protected virtual void saveIni(Dictionary<String,String> theDictionary) {
			Util.Util.formSizeToDictionary(this, theDictionary);
			saveIniForControl(theDictionary, this);
		}

		protected virtual void afterLoad() {
			loadIni();
		}

		void FormTemplate00_Load(object sender, EventArgs e) {
			if (isRuntimeMode()) {
				afterLoad();
			}
		}

		protected virtual void beforeVisible() {
		}

		void FormTemplate_0_0_Shown(object sender, EventArgs e) {
			if (isRuntimeMode()) {
				beforeVisible();
			}
		}

		protected virtual string lng(string theValue) {
			// Delegates to Common.lng so subclasses can override the lookup.
			return Common.lng(theValue);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormTemplate_0_0));
			imageListMain = new ImageList(components);
			SuspendLayout();
			imageListMain.ImageStream = (ImageListStreamer)resources.GetObject("imageListMain.ImageStream");
			imageListMain.TransparentColor = Color.Transparent;
			imageListMain.Images.SetKeyName(0, "DataContainer_NewRecordHS.png");
			imageListMain.Images.SetKeyName(1, "DataContainer_MoveFirstHS.png");
			imageListMain.Images.SetKeyName(2, "DataContainer_MoveLastHS.png");
			imageListMain.Images.SetKeyName(3, "DataContainer_MoveNextHS.png");
			imageListMain.Images.SetKeyName(4, "DataContainer_MovePreviousHS.png");
			imageListMain.Images.SetKeyName(5, "DataContainer_MoveFirsHS.png");
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(292, 273);
			Cursor = Cursors.Default;
			Name = "FormTemplate_0_0";
			Text = "FormTemplate_0_0";
			FormClosed += new FormClosedEventHandler(FormTemplate00_FormClosed);
			Shown += new EventHandler(FormTemplate_0_0_Shown);
			Load += new EventHandler(FormTemplate00_Load);
			ResumeLayout(false);
		}
	}	
}
