/*
 * Remotely reachable entry object: TestCustomUI runs a custom update UI test in this process and
 * hands back any exception as a return value instead of throwing it, and Stop ends the process
 * with exit code zero.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.CustomUpdateUITester
{
	public class Communicator : MarshalByRefObject
	{
        public Exception TestCustomUI(byte[] assemblyBytes, bool autoClose, bool generateError, bool showYesNoDialog)
        {
            try
            {
                new CustomUITester().TestUpdateUI(assemblyBytes, autoClose, generateError, showYesNoDialog);
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        public void Stop()
        {
            Environment.Exit(0);
        }

        public void Test()
        {
        }
	}
}
