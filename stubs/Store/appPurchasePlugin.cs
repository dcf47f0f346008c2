// Store (billing plug-in) stand-in: appPurchasePlugin lists the products asked for at their table prices and answers unpaid: a buy is cancelled and gives no receipt.
using System.Collections.Generic;

public class appPurchasePlugin
{
	public enum Status
	{
		ERROR_BUY_CANCEL = (int)appPlayerPrefs.PurchaseInfo.Status.ERROR_BUY_CANCEL,
		NONE = 0,
		SUCCESS,
		RECEIPT_RETRY,
		RECEIPT_REFRESHED,
	}

	private static appPurchasePlugin s_Instance;

	private Status m_Status = Status.NONE;
	private List<string> m_ProductIds = new List<string>();
	private string m_Receipt;

	public static appPurchasePlugin Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new appPurchasePlugin();
			}
			return s_Instance;
		}
	}

	public bool Initialized { get; private set; }

	public bool IsError
	{
		get { return m_Status == Status.ERROR_BUY_CANCEL; }
	}

	/// <summary>The last request has finished and the store waits for the next one.</summary>
	public bool IsWaiting
	{
		get { return Initialized && !IsError; }
	}

	public void Initialize(int platformId, long friendCode, bool test)
	{
		UnityEngine.Debug.Log("appPurchasePlugin.Initialize: platform " + platformId);
		Initialized = true;
	}

	public Status GetStatus()
	{
		return m_Status;
	}

	public void RequestProductData(string[] productIds)
	{
		foreach (string id in productIds)
		{
			if (!m_ProductIds.Contains(id))
			{
				m_ProductIds.Add(id);
			}
		}
		m_Status = Status.SUCCESS;
	}

	/// <summary>The table price of a product that was asked for, else 0.</summary>
	public int GetPrice(string productId)
	{
		var data = m_ProductIds.Contains(productId) ? appProductParam.GetData(productId) : null;
		return (data != null) ? data.Price : 0;
	}

	public void RequestBuyProduct(string productId, int price)
	{
		UnityEngine.Debug.Log("appPurchasePlugin.RequestBuyProduct: " + productId + " " + price);
		m_Receipt = null;
		m_Status = Status.ERROR_BUY_CANCEL;
	}

	public string GetReceipt()
	{
		return m_Receipt;
	}

	public string GetSignature()
	{
		return string.Empty;
	}

	/// <summary>No unfinished purchase is ever left with the store.</summary>
	public bool CheckRestore()
	{
		return false;
	}

	public void RequestBuyFinish()
	{
		m_Receipt = null;
		m_Status = Status.SUCCESS;
	}
}
