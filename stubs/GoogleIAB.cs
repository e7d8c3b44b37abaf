// Stand-in for the Google Play in-app-billing plugin (GoogleIAB, GoogleIABAgent, GoogleIABItem,
// GoogleIABReceipt; global namespace). This is a stand-in written from the game's callers, not the real
// library, and it talks to no store. It answers as an unpaid store would: after Initialize, billing (and
// subscriptions) are reported supported and the listed items' data arrive with their prices; every purchase
// is refused; nothing is ever owned, so consuming reports a failure. Like the plugin's callbacks, the answers
// never come inside the call that asked: they are queued and delivered by the GoogleIABAgent component (on
// a hidden object kept across scene loads) in its next Update; a refused purchase after the store's dialog,
// which stays up for a couple of seconds.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIAB {
	public enum PurchaseType {
		Purchase = 0
	}

	// The price every item is listed at.
	public const string DefaultPrice = "$0.99";
	// The response code names the game parses (its BillingReponses enum).
	const string ResponseOk = "BILLING_RESPONSE_RESULT_OK";

	static GoogleIAB instance;

	GoogleIABAgent agent;
	bool initialized;
	readonly List<string> skus = new List<string>();
	readonly Dictionary<string, GoogleIABItem> items = new Dictionary<string, GoogleIABItem>();
	readonly List<KeyValuePair<float, Action>> answers = new List<KeyValuePair<float, Action>>();
	// How long the store's purchase dialog stays up before its answer, in seconds.
	public const float DialogTime = 2f;

	void Answer(Action answer, float delay = 0f) {
		answers.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + delay, answer));
	}

	// The plugin: made on first use, with its agent object. If the agent object has been destroyed (the
	// player was reset), the plugin starts afresh.
	public static GoogleIAB Instance() {
		if (instance == null || !instance.agent) {
			instance = new GoogleIAB();
			var go = new GameObject("GoogleIABAgent");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			instance.agent = go.AddComponent<GoogleIABAgent>();
			instance.agent.plugin = instance;
		}
		return instance;
	}

	// Connects to the store and asks for the data of the listed items (any of the three lists).
	public void Initialize(string publicKey, string[] nonConsumables, string[] consumables, string[] subscriptions, string developerPayload) {
		var listed = new List<string>();
		foreach (string[] list in new[] { nonConsumables, consumables, subscriptions }) {
			if (list == null) {
				continue;
			}
			foreach (string sku in list) {
				if (!string.IsNullOrEmpty(sku) && !listed.Contains(sku)) {
					listed.Add(sku);
				}
			}
		}
		Answer(() => {
			initialized = true;
			GoogleIABAgent.RaiseBillingSupported(true, ResponseOk);
		});
		Answer(() => GoogleIABAgent.RaiseSubscriptionSupported(true, ResponseOk));
		Answer(() => {
			foreach (string sku in listed) {
				if (!skus.Contains(sku)) {
					skus.Add(sku);
				}
				items[sku] = new GoogleIABItem { sku = sku, formattedPrice = DefaultPrice };
			}
			GoogleIABAgent.RaiseItemDataReady();
		});
	}

	// The store's data for an item, once its data have arrived; null for an item the store does not list.
	public GoogleIABItem GetItemInfo(string productId) {
		GoogleIABItem item;
		if (productId != null && items.TryGetValue(productId, out item)) {
			return item;
		}
		return null;
	}

	// Asks the store to buy an item. The store refuses: OnPurchaseFailed follows.
	public void Purchase(string productId, PurchaseType type, string developerPayload) {
		string reason;
		if (!initialized) {
			reason = "Billing is not initialised.";
		} else if (productId == null || !items.ContainsKey(productId)) {
			reason = "Item unavailable.";
		} else {
			reason = "Payment was declined.";
		}
		Answer(() => GoogleIABAgent.RaisePurchaseFailed(productId, reason), DialogTime);
	}

	// Asks the store to consume an owned item. Nothing is owned, so OnItemFailedToConsume follows.
	public void Consume(string productId) {
		Answer(() => GoogleIABAgent.RaiseItemFailedToConsume(productId));
	}

	// Delivers the answers that are due, in order (answers queued by the handlers wait for the next call).
	internal void Deliver() {
		foreach (var answer in answers.ToArray()) {
			if (answer.Key <= Time.realtimeSinceStartup) {
				answers.Remove(answer);
				answer.Value();
			}
		}
	}
}

// The plugin's message object: its static events carry the store's answers, raised in its Update.
public class GoogleIABAgent : MonoBehaviour {
	// The plugin answers only billing support, item data, refused purchases and failed consumes; the other
	// events are the store's to raise.
#pragma warning disable 0067
	public static event Action<bool, string> OnBillingSupported;
	public static event Action<bool, string> OnSubscriptionSupported;
	public static event Action OnItemDataReady;
	public static event Action<string> OnItemDataFailed;
	public static event Action<string> OnOwnedItemReported;
	public static event Action<GoogleIABReceipt> OnPurchaseCompleted;
	public static event Action<string, string> OnPurchaseFailed;
	public static event Action<string> OnPurchaseCancelled;
	public static event Action<string> OnItemAlreadyOwned;
	public static event Action<string> OnPurchaseCancelledByGoogle;
	public static event Action<string> OnItemConsumed;
	public static event Action<string> OnItemFailedToConsume;
	public static event Action<string> OnReceiptPosted;
	public static event Action<string> OnFailedToPostReceipt;
#pragma warning restore 0067

	internal GoogleIAB plugin;

	void Update() {
		if (plugin != null) {
			plugin.Deliver();
		}
	}

	internal static void RaiseBillingSupported(bool supported, string response) {
		if (OnBillingSupported != null) {
			OnBillingSupported(supported, response);
		}
	}

	internal static void RaiseSubscriptionSupported(bool supported, string response) {
		if (OnSubscriptionSupported != null) {
			OnSubscriptionSupported(supported, response);
		}
	}

	internal static void RaiseItemDataReady() {
		if (OnItemDataReady != null) {
			OnItemDataReady();
		}
	}

	internal static void RaisePurchaseFailed(string productId, string reason) {
		if (OnPurchaseFailed != null) {
			OnPurchaseFailed(productId, reason);
		}
	}

	internal static void RaiseItemFailedToConsume(string productId) {
		if (OnItemFailedToConsume != null) {
			OnItemFailedToConsume(productId);
		}
	}
}

// An item's store data.
public class GoogleIABItem {
	public string sku;
	public string formattedPrice;
}

// The receipt of a completed purchase.
public class GoogleIABReceipt {
	public string sku;
	public string developerPayload;
}
