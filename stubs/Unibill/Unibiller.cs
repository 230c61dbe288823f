// Stand-in for the Unibill billing plug-in: no purchase ever completes unless a test raises one.
using System;

namespace Unibill {
	public class PurchasableItem {
		// Host/test-facing constructor (the plug-in builds these from its inventory).
		public PurchasableItem(string receipt) {
			this.receipt = receipt;
		}

		public string receipt { get; private set; }
	}

	public class PurchaseEvent {
		// Host/test-facing constructor (the plug-in raises these when a store purchase completes).
		public PurchaseEvent(PurchasableItem purchasedItem) {
			PurchasedItem = purchasedItem;
		}

		public PurchasableItem PurchasedItem { get; private set; }
	}

	public static class Unibiller {
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

		static Unibiller() {
			UnityEngine.Engine.ResetHooks += () => { onPurchaseCompleteEvent = null; };
		}

		// Only tests call this: it plays the store reporting a completed purchase.
		public static void RaisePurchaseCompleteForTest(PurchaseEvent e) {
			if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(e);
		}
	}
}
