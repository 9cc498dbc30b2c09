// Stand-in for the publisher SDK's store (SkynestPayment), written for this project. It answers as
// an unpaid store: Initialize succeeds, the catalog lists the game's six products with their price
// texts, and a purchase ends in PURCHASE_FAILED, unless a test's own call has set PurchasesSucceed,
// in which case the purchase succeeds and a consumable voucher for the product appears in the
// wallet. Answers come through the Process... events on a later frame.
using System;
using System.Collections.Generic;

public class SkynestPayment
{
	public enum PurchaseStatus
	{
		PURCHASE_SUCCEEDED,
		PURCHASE_FAILED,
		PURCHASE_PENDING
	}

	public enum ErrorStatus
	{
		NOT_FOUND
	}

	[Flags]
	public enum PaymentCapabilities
	{
		// Restoring purchases needs the user's interaction.
		CAPABILITY_FLAG_RESTORE_INTERACTIVE = 1
	}

	public class Product
	{
		public string productId;
		public string providerId;
		public string type;
		public string price;
	}

	public class Purchase
	{
		public string productID;
		public PurchaseStatus status;
		public string receiptID;
	}

	public class Voucher
	{
		public string voucherId;
		public string productId;
		public bool isConsumable;
	}

	// Set only by a test's own call: purchases then succeed. Nothing in the game sets it.
	public static bool PurchasesSucceed;

	const string Provider = "Simulator";
	static readonly string[] s_productIds = { "com.cytavik.retry.coins1", "com.cytavik.retry.coins2", "com.cytavik.retry.bolts1", "com.cytavik.retry.bolts2", "com.cytavik.retry.bundle1", "com.cytavik.retry.bundle2" };
	static readonly string[] s_prices = { "0,99 €", "3,99 €", "0,99 €", "3,99 €", "1,99 €", "7,99 €" };

	static bool s_enabled;
	static int s_purchaseCount;
	static readonly List<Voucher> s_wallet = new List<Voucher>();

	public static event Action<string> ProcessInitializeSuccess;
	public static event Action<ErrorStatus, string> ProcessRewardVerificationError;
	public static event Action<Purchase> ProcessPurchaseProgress;
	public static event Action<string> ProcessFetchWalletSuccess;
	public static event Action<string> ProcessRestoreSuccess;
	// Never raised here: initialising and fetching the wallet do not fail, nothing is restored
	// one purchase at a time, and no reward is ever earned.
#pragma warning disable 0067
	public static event Action<Purchase> ProcessInitializeProgress;
	public static event Action<ErrorStatus, string> ProcessInitializeError;
	public static event Action<ErrorStatus, string> ProcessFetchWalletError;
	public static event Action<Purchase> ProcessRestoreProgress;
	public static event Action<string, int> ProcessRewardVerificationSuccess;
#pragma warning restore 0067

	// Connects to the store; true when the connection has started.
	public static bool Initialize(string clientId)
	{
		LaterFrame.Run(() =>
		{
			s_enabled = true;
			if (ProcessInitializeSuccess != null)
			{
				ProcessInitializeSuccess("initialized");
			}
		});
		return true;
	}

	public static bool IsEnabled()
	{
		return s_enabled;
	}

	public static List<string> GetProviders()
	{
		return new List<string> { Provider };
	}

	public static string GetCurrentProvider()
	{
		return Provider;
	}

	public static PaymentCapabilities getCapabilities()
	{
		return 0;
	}

	public static List<Product> GetCatalog()
	{
		List<Product> catalog = new List<Product>();
		for (int i = 0; i < s_productIds.Length; i++)
		{
			Product p = new Product();
			p.productId = s_productIds[i];
			p.providerId = Provider;
			p.type = "consumable";
			p.price = s_prices[i];
			catalog.Add(p);
		}
		return catalog;
	}

	public static void PurchaseProduct(string productId)
	{
		LaterFrame.Run(() =>
		{
			Purchase purchase = new Purchase();
			purchase.productID = productId;
			purchase.status = PurchaseStatus.PURCHASE_FAILED;
			if (PurchasesSucceed && s_enabled && Array.IndexOf(s_productIds, productId) >= 0)
			{
				s_purchaseCount++;
				purchase.status = PurchaseStatus.PURCHASE_SUCCEEDED;
				purchase.receiptID = "receipt" + s_purchaseCount;
				Voucher voucher = new Voucher();
				voucher.voucherId = "voucher" + s_purchaseCount;
				voucher.productId = productId;
				voucher.isConsumable = true;
				s_wallet.Add(voucher);
			}
			if (ProcessPurchaseProgress != null)
			{
				ProcessPurchaseProgress(purchase);
			}
		});
	}

	// Fetches the wallet from the store; GetVouchers then lists it.
	public static void FetchWallet()
	{
		LaterFrame.Run(() =>
		{
			if (ProcessFetchWalletSuccess != null)
			{
				ProcessFetchWalletSuccess("fetched");
			}
		});
	}

	public static List<Voucher> GetVouchers()
	{
		return new List<Voucher>(s_wallet);
	}

	public static void ConsumeVoucher(string voucherId)
	{
		s_wallet.RemoveAll(v => v.voucherId == voucherId);
	}

	// Every purchase is a consumable that is already in the wallet, so there is nothing to restore.
	public static void RestorePurchases()
	{
		LaterFrame.Run(() =>
		{
			if (ProcessRestoreSuccess != null)
			{
				ProcessRestoreSuccess("nothing to restore");
			}
		});
	}

	// Checks that a reward of the offer was earned; none ever is.
	public static void VerifyReward(string offerName)
	{
		LaterFrame.Run(() =>
		{
			if (ProcessRewardVerificationError != null)
			{
				ProcessRewardVerificationError(ErrorStatus.NOT_FOUND, offerName);
			}
		});
	}
}
