using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using OFX.Aggregator.Implementation;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.WpfApplication.Properties
{
    /// <summary>
    /// Keeps the statement sources in the SavedStatementSources setting, binary-serialized: they are
    /// read back on first use and written whenever the settings are saved.
    /// </summary>
    internal sealed partial class Settings
    {
        private IStatementSourceRepository statementSourceRepository;

        public Settings()
        {
            SettingsSaving += (sender, e) =>
            {
                if (statementSourceRepository != null)
                    SavedStatementSources = WriteStatementSourceRepository(statementSourceRepository);
            };
        }

        public IStatementSourceRepository StatementSourceRepository
        {
            get { return statementSourceRepository ?? (statementSourceRepository = ReadStatementSourceRepository(SavedStatementSources)); }
        }

        /// <summary>
        /// Older saved data is mapped onto the current assemblies by <see cref="OFXSerializationBinder"/>;
        /// with nothing saved, a new repository is returned.
        /// </summary>
        internal static IStatementSourceRepository ReadStatementSourceRepository(string saved)
        {
            if (string.IsNullOrEmpty(saved))
                return new StatementSourceRepository();
            using (var stream = new MemoryStream(Convert.FromBase64String(saved)))
                return (IStatementSourceRepository)new BinaryFormatter { Binder = new OFXSerializationBinder() }.Deserialize(stream);
        }

        internal static string WriteStatementSourceRepository(IStatementSourceRepository repository)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, repository);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
