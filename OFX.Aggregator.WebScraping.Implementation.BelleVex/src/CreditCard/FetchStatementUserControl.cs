/*
 * Shows one docked button that passes the injected statement source and action to the processing
 * workflow. The button's enabled state follows the source's retrieval check, which is run on each
 * parent change and again each time the hosting form is activated, through an Activated
 * subscription that moves to whichever form currently contains the control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WebScraping.Implementation.BelleVex.CreditCard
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
        /// The form that currently holds the Activated subscription. It is kept because ParentForm
        /// may already point elsewhere, or be null, by the time the handler must be removed.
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
            buttonFetchStatement.Text = "Fetch BelleVex Credit Card Statement";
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
            ParentChanged += BelleVexCreditCardStatementUserControl_ParentChanged;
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

        private void BelleVexCreditCardStatementUserControl_ParentChanged(object sender, EventArgs e)
        {
            // Detach from the previous form first, so a control moved between forms never leaves
            // an old form calling in and never stacks duplicate handlers.
            if (subscribedParentForm != null)
            {
                subscribedParentForm.Activated -= ParentForm_Activated;
                subscribedParentForm = null;
            }
            UpdateFormState();
            // ParentForm is null while the control is not on a form. No subscription is made then
            // until a later parent change.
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
