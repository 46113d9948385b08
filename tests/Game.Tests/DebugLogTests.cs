/*
 * Checks that DebugLog calls do nothing while logging is not enabled. Their arguments are never
 * evaluated, and nothing reaches Unity's Debug output.
 */
using System.IO;
using com.zaldenex.log;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class DebugLogTests
    {
        [Fact]
        public void CallsVanishWithoutLogEnabled()
        {
            var output = new StringWriter();
            var before = UnityEngine.Debug.Output;
            // The shared Debug.Output is swapped for a StringWriter and put back in finally, so
            // other tests in the collection get their writer back.
            UnityEngine.Debug.Output = output;
            try
            {
                int evaluated = 0;
                DebugLog.Log(++evaluated);
                DebugLog.Error(++evaluated);
                DebugLog.Warning(++evaluated);
                // evaluated staying at 0 shows that the ++ in each argument never ran.
                Assert.Equal(0, evaluated);
                Assert.Equal("", output.ToString());
            }
            finally { UnityEngine.Debug.Output = before; }
        }
    }
}
