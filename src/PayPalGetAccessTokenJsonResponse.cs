/// <summary>
/// Reads an access token reply, where expires_in stays a string.
/// </summary>
[System.Serializable]
public class PayPalGetAccessTokenJsonResponse
{
	public string scope;
	public string access_token;
	public string token_type;
	public string app_id;
	public string expires_in;
}
