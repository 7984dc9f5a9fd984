/*
 * Sends one secured request through the network manager's singleton and runs frames until its
 * success, error or timeout callback fills in the body, which must contain apk_info.
 */
using Jalvabex.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NetworkTests : GameTest
	{
		[Fact]
		public void SecuredRequestReachesTheServerThroughFrames()
		{
			if (Isolated()) return;
			Prepare();
			string body = null;
			var manager = NetworkManagerSecured.Instance;
			manager.Request(manager.GetBaseServer(true) + "api/init/check_unity?d=android", (id, www) => body = www.text, id => body = "error", id => body = "timeout");
			Assert.True(RunUntil(() => body != null));
			Assert.Contains("\"apk_info\"", body);
		}
	}
}
