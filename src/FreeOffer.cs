/// <summary>
/// One free offer of the synced data (rate, like, plus one, a game, mail) as the store shows it.
/// </summary>
public class FreeOffer
{
	public FreeOfferData offerData;

	public FreeOffer(FreeOfferData data)
	{
		offerData = data;
	}
}
