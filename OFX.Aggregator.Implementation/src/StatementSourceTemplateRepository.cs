/*
 * Exposes statement source templates through a BindingList that wraps the list given to the
 * constructor instead of copying it. Edits made through either one reach the same items. Bound
 * controls get change notifications only for edits made through the wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    [Serializable]
    public class StatementSourceTemplateRepository : IStatementSourceTemplateRepository
    {
        private readonly IList<StatementSourceTemplate> statementSourceTemplateList;

        public StatementSourceTemplateRepository(IList<StatementSourceTemplate> statementSourceTemplates)
        {

            this.statementSourceTemplateList = new BindingList<StatementSourceTemplate>(statementSourceTemplates);
        }

        #region IStatementSourceTemplateRepository Members

        public IList<StatementSourceTemplate> StatementSourceTemplates
        {
            get { return statementSourceTemplateList; }
        }

        #endregion
    }
}
