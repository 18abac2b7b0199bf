/*
 * Holds statement sources in a BindingList, so bound controls see additions and removals. The
 * class is marked serializable, so the list is saved with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{
    [Serializable]
    public class StatementSourceRepository : IStatementSourceRepository
    {
        private readonly IList<StatementSource> statementSourceList = new BindingList<StatementSource>();

        #region IStatementSourceRepository Members

        public IList<StatementSource> StatementSources
        {
            get { return statementSourceList; }
        }

        #endregion
    }
}
