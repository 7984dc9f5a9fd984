using System;

namespace Jalvabex.Core
{
	/// <summary>
	/// 通信結果が不正な時の例外 (CardSell throws it for a reply that is not a JSON object)
	/// </summary>
	public class NetworkException : Exception
	{
		public NetworkException(string message) : base(message) { }
	}
}
