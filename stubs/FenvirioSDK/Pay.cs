// Stand-in for the Fenvirio platform SDK's in-app payment module and the store's billing behind it: a purchase is never paid, unless a test has said so (Billing.SetPaid).
namespace Fenvirio.FenvirioSDK
{
	public static class Pay
	{
		public static void initPay()
		{
		}

		/// <summary>
		/// Unpaid: onPayFailed("UNPAID"). Paid: onPaySuccess with the store's receipt, a JSON object
		/// {"productId", "orderId" (new for each purchase), "payLoad"}.
		/// </summary>
		public static void pay(string productId, string extraInfo, string payLoad)
		{
			if (!Billing.Instance.IsPaid)
			{
				FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onPayFailed("UNPAID"); });
				return;
			}
			System.Collections.Hashtable receipt = new System.Collections.Hashtable();
			receipt["productId"] = productId;
			receipt["orderId"] = Billing.Instance.NextOrder();
			receipt["payLoad"] = payLoad;
			string payInfo = MiniJsonExtensions.toJson(receipt);
			FenvirioCallback.Send(delegate(FenvirioSDKInterface receiver) { receiver.onPaySuccess(payInfo); });
		}
	}

	/// <summary>
	/// The store's answer to purchases. A new process starts unpaid; only a test's own call sets it
	/// paid.
	/// </summary>
	public class Billing
	{
		private static Billing instance_ = null;
		public static Billing Instance
		{
			get
			{
				if (instance_ == null)
					instance_ = new Billing();
				return instance_;
			}
		}

		private bool isPaid_ = false;
		private int orderCount_ = 0;

		public bool IsPaid
		{
			get { return isPaid_; }
		}

		/// <summary>For tests: whether the purchases that follow are paid.</summary>
		public void SetPaid(bool isPaid)
		{
			isPaid_ = isPaid;
		}

		internal string NextOrder()
		{
			orderCount_++;
			return string.Format("ORDER-{0}-{1}", System.Guid.NewGuid().ToString("N").Substring(0, 8), orderCount_);
		}
	}
}
