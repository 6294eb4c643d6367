/*
 * Checks that S3Utils reports the licence service as unavailable when a local stub server refuses
 * requests. The stub's URL is supplied through an environment variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DrameDor;
using NUnit.Framework;

namespace DrameDor.Tests
{
    [TestFixture]
    public class S3UtilsTests
    {
        [Test]
        public void RefusingLicenceServerIsNotAvailable()
        {
            string strServer = Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../../stubs/s3_refusing_server.py");
            Process server = Process.Start("python3", "\"" + strServer + "\" 9017");
            try
            {
                // The one-second pause gives the Python stub time to bind port 9017 before it is
                // probed.
                Thread.Sleep(1000);
                Environment.SetEnvironmentVariable("DRAMEDOR_S3_SERVICE_URL", "http://127.0.0.1:9017");
                Assert.IsFalse(S3Utils.IsAmazonS3Available());
            }
            finally
            {
                // The stub is killed in finally, so port 9017 is not left occupied.
                server.Kill();
            }
        }
    }
}
