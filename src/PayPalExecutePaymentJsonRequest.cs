/// <summary>
/// Carries the payer id sent to confirm a created payment.
/// </summary>
[System.Serializable]
public class PayPalExecutePaymentJsonRequest
{
	public string payer_id;
}
