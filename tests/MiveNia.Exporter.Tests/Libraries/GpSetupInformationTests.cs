/*
 * Tests the static GpSetupInformation cache. Once Instance holds a loaded snapshot,
 * GatherSetupInformation returns it without using the connection. With nothing loaded and an
 * unreachable server, it reports NoRowPositionZero and stays unloaded. Each test resets the shared
 * static state in finally so the other test starts from nothing.
 */
using System.Data.SqlClient;
using MiveNia.GP.Utilities;
using Xunit;

namespace MiveNia.Exporter.Tests.Libraries
{
	public class GpSetupInformationTests
	{
		[Fact]
		public void GatherSetupInformation_AfterALoad_KeepsTheLoadedSettings()
		{
			// A deserialized snapshot counts as loaded.
			var loaded = GpSetupInformation.Instance = new GpSetupInformation("{\"CompanyName\":\"Acme\"}");
			try
			{
				// The connection has no connection string, so the result here can only come from
				// the cached instance.
				Assert.Equal("Acme", GpSetupInformation.GatherSetupInformation(new SqlConnection()).CompanyName);
				Assert.Same(loaded, GpSetupInformation.Instance);
			}
			finally
			{
				GpSetupInformation.ResetGpInformation();
			}
		}

		[Fact]
		public void GatherSetupInformation_WithNoServer_StaysUnloaded()
		{
			GpSetupInformation.ResetGpInformation();
			try
			{
				// Port 1 refuses the connection quickly, and the one-second timeout bounds the
				// wait otherwise.
				var info = GpSetupInformation.GatherSetupInformation(new SqlConnection("Server=tcp:127.0.0.1,1;Connect Timeout=1"));

				Assert.Equal(GPSetupErrorCodes.NoRowPositionZero, info.Error_Code);
				Assert.False(GpSetupInformation.Loaded);
			}
			finally
			{
				GpSetupInformation.ResetGpInformation();
			}
		}
	}
}
