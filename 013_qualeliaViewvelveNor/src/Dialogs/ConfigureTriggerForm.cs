/*
 * Shows a modal picker that lists the given rules by their TriggerName, under a caption built from
 * a device name and a button name. The constructor binds the list and preselects the rule whose Id
 * matches the requested id. After the dialog closes with OK, callers read the chosen rule through
 * GetRule. A null or empty list leaves both the combo and the OK button disabled.
 */
namespace qualelia.View.velveNor.Dialogs
{
	#region using statements
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using qualelia.CaptureCAM.Utility;
	using qualelia.View.velveNor.Properties;

	#endregion

	public class ConfigureTriggerForm : BaseQualeliaDxForm
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.ComboBox cbTriggers;
		private System.Windows.Forms.Button btnOK;
		private Button button1;

		internal ConfigureTriggerForm(List<Rule> rules, string devicename, string buttonname, int? ruleId)
			{
			InitializeComponent();
			lblCaption.Text = string.Format(Resources.ConfigureScenarioTriggerFormHeaderFormat, devicename ?? string.Empty, buttonname ?? string.Empty);
			if (rules == null || rules.Count <= 0)
				{
				cbTriggers.Enabled = false;
				btnOK.Enabled = false;
				}
			else
				{
				cbTriggers.DataSource = rules;
				cbTriggers.DisplayMember = "TriggerName";

				// The first match wins. If no rule matches, index stays 0 and the first rule is
				// shown. For example, ids [4, 7, 9] with ruleId 7 select index 1.
				if (ruleId.HasValue)
					{
					int index = 0;
					for (int i = 0; i < rules.Count; i++)
						{
						var rule = rules[i];
						if (rule != null && rule.Id == ruleId.Value)
							{
							index = i;
							break;
							}
						}
					cbTriggers.SelectedIndex = index;
					}
				}
			}

		/// <summary>
		/// No ValueMember is set, so SelectedValue is the bound Rule itself. It is null when
		/// nothing was bound.
		/// </summary>
		internal Rule GetRule()
			{
			return cbTriggers.SelectedValue as Rule;
			}

		private void btnOK_Click(object sender, EventArgs e)
			{
			DialogResult = DialogResult.OK;
			Close();
			}

		#region Windows Form Designer generated code
		/// <summary>/// Clean up any resources being used./// </summary>
		protected override void Dispose(bool disposing)
			{
			if (disposing && components != null)
				{
				components.Dispose();
				}
			base.Dispose(disposing);
			}

		private void InitializeComponent()
			{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureTriggerForm));
			this.lblCaption = new System.Windows.Forms.Label();
			this.cbTriggers = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			resources.ApplyResources(this.lblCaption, "lblCaption");
			this.lblCaption.Name = "lblCaption";
			this.cbTriggers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTriggers.FormattingEnabled = true;
			resources.ApplyResources(this.cbTriggers, "cbTriggers");
			this.cbTriggers.Name = "cbTriggers";
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.cbTriggers);
			this.Controls.Add(this.lblCaption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ConfigureTriggerForm";
			this.ResumeLayout(false);
			}
		#endregion
		}
	}
