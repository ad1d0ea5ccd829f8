/*
 * Holds an error reply from the payment service: its name, message, link, debug id and per-field
 * issues.
 */
using System.Collections.Generic;

[System.Serializable]
public class PayPalErrorJsonResponse
{
	public string name;
	public string message;
	public string information_link;
	public string debug_id;
	public List<Detail> details;
 
	[System.Serializable]
	public class Detail
	{
		public string field;
		public string issue;
	}
}
