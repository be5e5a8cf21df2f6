/*
 * Purchase data for an online submit; GetEncodedParams joins the four fields as query pairs a to
 * d, a null field becoming empty text.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class IAPSubmitParams
	{
		public string ProductId;
		public string ProductName;
		public string ProductPrice;

		public string IapReceipt;

		public IAPSubmitParams()
		{
		}

		public string GetEncodedParams()
		{
			string retVal = "";

			retVal = "a=" + ProductId + "&b=" + ProductName + "&c=" + ProductPrice + "&d=" + IapReceipt;

			return retVal;
		}
	}
}
