/*
 * Opens the OFX file in the program the shell associates with it; the stream passed in must be a
 * FileStream.
 */
using System.Diagnostics;
using System.IO;
using OFX.Aggregator.Infrastructure;

namespace OFX.Aggregator.Implementation
{

    public class OpenOFXFileAction : IStatementAction
    {

        public void DoAction(Stream ofxFileStream)
        {
            Process.Start(new ProcessStartInfo(((FileStream)ofxFileStream).Name));
        }
    }

}
