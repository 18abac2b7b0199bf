/*
 * Builds the program's Windsor container from config/Core.config. RecordingStatementAction and
 * ProgressReportBridge are registered first, so the configured components receive them as their
 * statement action and progress report. Tests make sources with CreateSource and run them with
 * Fetch, which attaches RecordingProgressReport to the bridge once the workflow starts. The
 * recorded OFX and reports then stay on the instance for assertions. Tests run one at a time
 * because every container installs itself in SingletonContainer and the clipboard is shared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Castle.Windsor.Installer;
using OFX.Aggregator.Infrastructure;
using OFX.Aggregator.WpfApplication;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OFX.Aggregator.Tests.Support
{
    /// <summary>
    /// The program's container over config/Core.config, joined as App joins it, with stand-ins
    /// for the OFX-opening action and the progress page, which don't run here; the page gets the
    /// progress through the program's bridge, as FetchStatementProgressPage does.
    /// </summary>
    public sealed class ProgramContainer : IDisposable
    {
        public readonly RecordingStatementAction Action = new RecordingStatementAction();
        public readonly RecordingProgressReport Progress = new RecordingProgressReport();
        public readonly ProgressReportBridge Bridge = new ProgressReportBridge();
        public readonly IIocContainerAbstraction Container;
        public readonly IWindsorContainer Windsor = new WindsorContainer();

        public ProgramContainer()
        {
            // Relative paths such as the config file resolve against the current directory, so it
            // is moved to the test output folder first.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The file serializer's Statement.xml is looked up under TEMP. Filling TEMP in when it
            // is unset keeps that path defined.
            if (Environment.GetEnvironmentVariable("TEMP") == null)
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            // Registered before Install, so these instances satisfy IStatementAction and
            // IProgressReport for the configured components.
            Windsor.Register(Component.For<IStatementAction>().Instance(Action), Component.For<IProgressReport>().Instance(Bridge));
            Windsor.Install(Configuration.FromXmlFile("config/Core.config"));
            // The abstraction's constructor that takes the Windsor container is non-public, so it
            // is invoked through reflection with NonPublic binding flags.
            Container = (IIocContainerAbstraction)Activator.CreateInstance(typeof(WindsorContainerAbstraction),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { Windsor }, null);
            // The abstraction registers itself, so components that ask for
            // IIocContainerAbstraction get this same instance.
            Container.AddComponentInstance<IIocContainerAbstraction>(typeof(IIocContainerAbstraction), Container);
            SingletonContainer.Setup(Container);
        }

        /// <summary>
        /// A new source of the template, as AccountSetupPage creates it.
        /// </summary>
        public StatementSource CreateSource(string templateId)
        {
            // The template id goes to the StatementSource constructor as a named argument.
            return Container.Resolve<StatementSource>(new Dictionary<string, object> { { "templateId", templateId } });
        }

        /// <summary>
        /// Fetches a statement of the source, as StatementSourceListPage does.
        /// </summary>
        public void Fetch(StatementSource source)
        {
            // The source is passed to the workflow by parameter name, and Progress is attached
            // when WorkflowStarted fires. The tests assert right after Fetch, so they rely on
            // PerformWorkflow finishing before it returns.
            var workflow = Container.Resolve<IStatementProcessingWorkflow>(new Dictionary<string, object> { { "statementSource", source } });
            workflow.WorkflowStarted += (sender, e) => Bridge.SetPage(Progress);
            workflow.PerformWorkflow();
        }

        public void Dispose()
        {
            Windsor.Dispose();
        }

        public static string Sample(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", name);
        }

        /// <summary>
        /// Puts the file's HTML on the desktop clipboard through xclip, as a browser does.
        /// </summary>
        public static void PutHtmlOnClipboard(string path)
        {
            // Waits for the external clipboard tool to exit, then polls up to 50 times at 100 ms,
            // about five seconds, until HTML shows up. If it never does, the loop just ends and
            // the fetch sees whatever the clipboard holds.
            Process.Start(new ProcessStartInfo("xclip", "-selection clipboard -t text/html -i \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
            for (var i = 0; i < 50 && !Clipboard.ContainsText(TextDataFormat.Html); i++)
                Thread.Sleep(100);
        }
    }

    public sealed class RecordingStatementAction : IStatementAction
    {
        public string Ofx;

        public void DoAction(Stream statementStream)
        {
            // Reads the stream from its current position to the end; neither the reader nor the
            // stream is disposed here.
            Ofx = new StreamReader(statementStream).ReadToEnd();
        }
    }

    public sealed class RecordingProgressReport : IProgressReport
    {
        public readonly List<string> Reports = new List<string>();
        public Exception Error;

        public void OnProgress(double currentStep, double totalSteps)
        {
            // The step numbers are formatted with the current culture. The fetch tests expect no
            // such entries.
            Reports.Add(string.Format("progress {0}/{1}", currentStep, totalSteps));
        }

        public void OnFinish()
        {
            Reports.Add("finish");
        }

        public void ReportError(Exception ex)
        {
            Reports.Add("error " + ex.Message);
            // The exception itself is kept beside its message for tests that need more than the
            // text.
            Error = ex;
        }
    }
}
