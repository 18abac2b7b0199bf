/*
 * Hosts a single fill-docked button that runs the workflow with the stored statement source and
 * action. Whether the button is enabled is decided by the source's retrieval check. That check
 * runs when the control's parent changes and whenever the containing form is activated, through an
 * Activated handler that is always unhooked from the old form before it is hooked to the new one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using OFX.Aggregator.Infrastructure;


namespace OFX.Aggregator.WebScraping.Implementation.BelleVex.Checking
{
    public class FetchStatementUserControl : UserControl
    {
        #region Instantiated in constructor

        private readonly IStatementAction statementAction;
        private readonly StatementSource statementSource;
        private readonly IStatementProcessingWorkflow workflow;

        #endregion

        private System.ComponentModel.IContainer components;

        private Button buttonFetchStatement;

        /// <summary>
        /// Records which form the Activated handler was attached to, so that exact form can be
        /// unsubscribed later even after ParentForm has changed or become null.
        /// </summary>
        private Form subscribedParentForm;

        public FetchStatementUserControl(
            StatementSource source,
            IStatementAction action,
            IStatementProcessingWorkflow workflow)
        {
            statementSource = source;
            statementAction = action;
            this.workflow = workflow;

            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            buttonFetchStatement = new Button();
            SuspendLayout();
            // 
            // buttonFetchStatement
            // 
            buttonFetchStatement.Dock = DockStyle.Fill;
            buttonFetchStatement.Location = new System.Drawing.Point(0, 0);
            buttonFetchStatement.Name = "buttonFetchStatement";
            buttonFetchStatement.Size = new System.Drawing.Size(369, 137);
            buttonFetchStatement.TabIndex = 0;
            buttonFetchStatement.Text = "Fetch BelleVex Checking Statement";
            buttonFetchStatement.UseVisualStyleBackColor = true;
            buttonFetchStatement.Click += buttonFetchStatement_Click;
            // 
            // BelleVexCreditCardStatementUserControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(buttonFetchStatement);
            Name = "BelleVexCreditCardStatementUserControl";
            Size = new System.Drawing.Size(369, 137);
            ParentChanged += BelleVexCheckingStatementUserControl_ParentChanged;
            ResumeLayout(false);
        }
        #endregion


        private void UpdateFormState()
        {
            buttonFetchStatement.Enabled = statementSource.Retrieval.CanRetrieveStatement;
        }

        private void buttonFetchStatement_Click(object sender, EventArgs e)
        {
            workflow.PerformWorkflow();
        }

        private void BelleVexCheckingStatementUserControl_ParentChanged(object sender, EventArgs e)
        {
            // Unhooking before re-hooking keeps exactly one Activated handler on at most one form,
            // however often the control is reparented.
            if (subscribedParentForm != null)
            {
                subscribedParentForm.Activated -= ParentForm_Activated;
                subscribedParentForm = null;
            }
            UpdateFormState();
            // When the control has no containing form, it is left unsubscribed until a later
            // parent change supplies one.
            if (ParentForm != null)
            {
                subscribedParentForm = ParentForm;
                subscribedParentForm.Activated += ParentForm_Activated;
            }
        }

        private void ParentForm_Activated(object sender, EventArgs e)
        {
            UpdateFormState();
        }
    }
}
