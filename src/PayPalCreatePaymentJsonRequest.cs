/*
 * Describes the JSON body sent to create a payment: an intent, a payer, transactions that each
 * carry an amount and an item list, and the return and cancel links. Every nested class is
 * serializable so Unity can write the whole tree.
 */
using System.Collections.Generic;

[System.Serializable]
public class PayPalCreatePaymentJsonRequest
{
	public string intent;
	public Payer payer;
	public List<Transaction> transactions;
	public RedirectUrls redirect_urls;
 
	[System.Serializable]
	public class Payer
	{
		public string payment_method;
	}
 
	[System.Serializable]
	public class Transaction
	{
		public Amount amount;
		public ItemList item_list;
		public string description;
		public string invoice_number;
	}
 
	[System.Serializable]
	public class Amount
	{
		/// <summary>
		/// Amounts, prices and quantities are strings, so callers format the numbers before
		/// sending.
		/// </summary>
		public string total;
		public string currency;
	}
 
	[System.Serializable]
	public class Item
	{
		public string name;
		public string description;
		public string quantity;
		public string price;
		public string currency;
	}
 
	[System.Serializable]
	public class ItemList
	{
		public List<Item> items;
	}
 
	[System.Serializable]
	public class RedirectUrls
	{
		public string return_url;
		public string cancel_url;
	}
}
