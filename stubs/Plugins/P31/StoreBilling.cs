// Stand-in for the device store's billing service, reached through the store plug-in: it lists the app's products as set up in the store and takes no payment, so every purchase ends unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace P31
{
	public class StoreProduct
	{
		public string m_id;
		public string m_price;
		public string m_title;
	}

	public static class StoreBilling
	{
		// The app's products in the store: id, price, title.
		private static readonly string[,] LISTING =
		{
			{ "gem_pack_1", "$4.99", "A Few Gems" },
			{ "gem_pack_2", "$9.99", "Fill Yer Boots" },
			{ "gem_pack_3", "$19.99", "A Nice Pile" },
			{ "gem_pack_4", "$34.99", "Large Stash" },
			{ "gem_pack_5", "$49.99", "A Tank Full" },
			{ "gem_pack_6", "$99.99", "A Vault Full" },
		};

		// The asked-for products the store lists; others are left out of the answer.
		public static void QueryProducts(string[] ids, Action<List<StoreProduct>> answer)
		{
			List<StoreProduct> found = new List<StoreProduct>();
			for (int i = 0; i < LISTING.GetLength(0); i++)
			{
				if (Array.IndexOf(ids, LISTING[i, 0]) >= 0)
				{
					found.Add(new StoreProduct { m_id = LISTING[i, 0], m_price = LISTING[i, 1], m_title = LISTING[i, 2] });
				}
			}
			Answers.Later(() => answer(found));
		}

		// Answers with the product and why it ended unpaid.
		public static void Purchase(string productId, string payload, Action<string, string> unpaid)
		{
			Debug.Log("Store: purchase of " + productId + " (payload " + payload + ") ended unpaid: no payment taken");
			Answers.Later(() => unpaid(productId, "no payment taken"));
		}
	}
}
