// Stand-in for the device's app store billing (in-app purchases): answers unpaid unless a test sets Paid.
using System;
using System.Collections.Generic;

namespace Billing
{
	public static class Store
	{
		// Only tests may set this; a relaunch puts it back to false.
		public static bool Paid;
		public static List<string> Requested = new List<string>();

		public static void Purchase(string productId, Action<string> onPaid, Action<string> onUnpaid)
		{
			Requested.Add(productId);
			if (Paid)
				onPaid("{\"orderId\":\"" + Guid.NewGuid() + "\",\"productId\":\"" + productId + "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "}");
			else
				onUnpaid(productId);
		}

		public static void Restore(string productId, Action<string> onPaid, Action<string> onUnpaid)
		{
			Purchase(productId, onPaid, onUnpaid);
		}
	}
}
