/*
 * Checks the wiring the WPF program relies on. For each listed template, the container must build
 * a source with the expected retrieval, interpreter and serializer, plus the common post-processor
 * and converter. Sources must also come back intact through Settings and from older binary
 * layouts. Those layouts come from OlderSource, which serializes itself under StatementSource's
 * type, so deserialization builds a StatementSource from an older set of values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using OFX.Aggregator.Implementation;
using OFX.Aggregator.Implementation.BelleVex;
using OFX.Aggregator.Implementation.Retrieval;
using OFX.Aggregator.Implementation.Serializer;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.Tests.Support;
using OFX.Aggregator.WebScraping.Infrastructure;
using OFX.Aggregator.WpfApplication;
using OFX.Aggregator.WpfApplication.Properties;
using Xunit;

namespace OFX.Aggregator.Tests
{
    /// <summary>
    /// What the WPF program joins that runs here: the templates and sources of its container, and
    /// the statement sources that it keeps between runs.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly ProgramContainer program = new ProgramContainer();

        public void Dispose()
        {
            program.Dispose();
        }

        [Theory]
        [InlineData("BelleVex.Checking.Web", typeof(WebStatementRetrieval), typeof(CheckingStatementInterpreter), typeof(XmlMemoryStreamStatementSerializer), "BelleVexAccountSetupPanel")]
        [InlineData("BelleVex.CreditCard.Web", typeof(WebStatementRetrieval), typeof(CreditCardStatementInterpreter), typeof(XmlMemoryStreamStatementSerializer), "BelleVexAccountSetupPanel")]
        [InlineData("BelleVex.Checking.HtmlClipboard", typeof(HtmlClipboardStatementRetrieval), typeof(CheckingStatementInterpreter), typeof(XmlFileStatementSerializer), null)]
        [InlineData("BelleVex.CreditCard.HtmlClipboard", typeof(HtmlClipboardStatementRetrieval), typeof(CreditCardStatementInterpreter), typeof(XmlFileStatementSerializer), null)]
        [InlineData("StatementXmlFile.Clipboard", typeof(XmlFileClipboardStatementRetrieval), typeof(XmlStatementInterpreter), typeof(XmlMemoryStreamStatementSerializer), null)]
        public void NewSourceOfEachListedTemplate_TakesItsNameAndParts(string templateId, Type retrieval, Type interpreter, Type serializer, string panelId)
        {
            // Single fails if the repository lists the id twice or not at all.
            var template = program.Container.Resolve<IStatementSourceTemplateRepository>().StatementSourceTemplates.Single(t => t.Id == templateId);
            Assert.False(string.IsNullOrEmpty(template.DisplayName));
            // Only the web templates name a setup panel; the clipboard templates leave it null.
            Assert.Equal(panelId, template.AccountSetupPanelId);

            var source = program.CreateSource(templateId);
            Assert.Same(template, source.Template);
            Assert.Equal(template.DisplayName, source.DisplayName);
            Assert.IsType(retrieval, source.Retrieval);
            Assert.IsType(interpreter, source.Interpreter);
            Assert.IsType<XmlBasedStatementPostProcessor>(source.Postprocessor);
            Assert.IsType(serializer, source.Serializer);
            Assert.IsType<StatementXmlToOFXConverter>(source.OfxConverter);
            // Every resolution must give a new source, so StatementSource cannot be registered as
            // a single shared instance.
            Assert.NotSame(source, program.CreateSource(templateId));
        }

        [Fact]
        public void SavedSources_AreReadBackWithTheirNamesParametersAndDates()
        {
            var repository = new StatementSourceRepository();
            var checking = program.CreateSource("BelleVex.Checking.Web");
            checking.DisplayName = "Conta à ordem";
            checking.SetParameters(new Dictionary<string, string> { { "AccountUserName", "mjsilva" }, { "AccountNumber", "000123456789" } });
            // MarkUpdated gives the first source a non-null LastUpdate to compare, while the
            // second source keeps a null one.
            checking.MarkUpdated();
            var card = program.CreateSource("BelleVex.CreditCard.HtmlClipboard");
            card.LowerCap = new DateTime(2026, 11, 1);
            repository.StatementSources.Add(checking);
            repository.StatementSources.Add(card);

            // The string from WriteStatementSourceRepository is all that carries the sources here.
            // Reading binds each source to its template by id again, which is how the second
            // source gets its clipboard retrieval back.
            var read = Settings.ReadStatementSourceRepository(Settings.WriteStatementSourceRepository(repository)).StatementSources;

            Assert.Equal(2, read.Count);
            Assert.Equal("Conta à ordem", read[0].DisplayName);
            Assert.Equal(checking.Parameters, read[0].Parameters);
            Assert.Equal(checking.LastUpdate, read[0].LastUpdate);
            Assert.Equal(checking.LowerCap, read[0].LowerCap);
            Assert.Equal("BelleVex.Checking.Web", read[0].Template.Id);
            // A source that was never renamed keeps the display name its template gave it.
            Assert.Equal(card.DisplayName, read[1].DisplayName);
            Assert.Null(read[1].LastUpdate);
            Assert.Equal(new DateTime(2026, 11, 1), read[1].LowerCap);
            Assert.IsType<HtmlClipboardStatementRetrieval>(read[1].Retrieval);

            // An empty settings string reads as an empty repository, not as an error.
            Assert.Empty(Settings.ReadStatementSourceRepository("").StatementSources);
        }

        /// <summary>
        /// A source as older revisions saved it: revision 1 without a display name, revision 2
        /// without a lower cap.
        /// </summary>
        [Serializable]
        private sealed class OlderSource : ISerializable
        {
            /// <summary>
            /// Either 1 or 2; GetObjectData adds displayName only for revision 2.
            /// </summary>
            public int Revision;

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // SetType records StatementSource as the stream's type, so deserialization builds
                // a StatementSource from these values and no OlderSource.
                info.SetType(typeof(StatementSource));
                info.AddValue("revision", Revision);
                info.AddValue("templateId", "BelleVex.Checking.Web");
                if (Revision == 2)
                    info.AddValue("displayName", "Saved by revision 2");
                // The declared type is the dictionary interface, so the stream records the value
                // under IDictionary<string, string>.
                info.AddValue("parameters", new Dictionary<string, string> { { "AccountNumber", "1" } }, typeof(IDictionary<string, string>));
                // LastUpdate is stored as a nullable DateTime, and no lower cap is written in
                // either revision.
                info.AddValue("lastUpdate", (DateTime?)new DateTime(2026, 1, 2));
            }
        }

        [Fact]
        public void SourcesOfOlderRevisions_StillLoad_WithDefaultsForWhatTheyLack()
        {
            foreach (var revision in new[] { 1, 2 })
            {
                var stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, new OlderSource { Revision = revision });
                stream.Position = 0;
                // The binder is the program's own OFXSerializationBinder. The cast holds only
                // because SetType recorded StatementSource as the type.
                var source = (StatementSource)new BinaryFormatter { Binder = new OFXSerializationBinder() }.Deserialize(stream);

                Assert.Equal(revision == 2 ? "Saved by revision 2" : null, source.DisplayName);
                Assert.Equal("1", source.Parameters["AccountNumber"]);
                Assert.Equal(new DateTime(2026, 1, 2), source.LastUpdate);
                // With no saved lower cap the source takes one 30 days before now. The check
                // allows a minute of drift between that moment and this line.
                Assert.True(Math.Abs((DateTime.Now - TimeSpan.FromDays(30) - source.LowerCap).TotalMinutes) < 1);
                // The retrieval is rebuilt from the saved template id, so the web template gives
                // WebStatementRetrieval.
                Assert.IsType<WebStatementRetrieval>(source.Retrieval);
            }
        }
    }
}
