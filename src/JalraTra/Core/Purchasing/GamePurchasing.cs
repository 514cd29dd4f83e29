/*
 * Generic singleton base for a game store. On Init it subscribes its virtual handlers to four
 * PurchasingManager events, and on destroy it removes them. LoadProducts and PurchaseProduct each
 * start a coroutine on this MonoBehaviour. Subclasses override the empty handlers to react to
 * transaction and verification results. ProductState changes are broadcast through
 * OnProductStateChanged.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

namespace JalraTra.Core.Purchasing
{
public abstract class GamePurchasing<T> : JalraTra.Core.Common.Singleton<T>
	where T : JalraTra.Core.Common.Singleton<T>
{
	public delegate void BasicDelegate();

	public enum State
	{
		Idle,
		Loading,
		Loaded,
		Failed
	}

	
	private State _ProductState = State.Idle;
	public State ProductState
	{
		get { return _ProductState; }
		set 
		{ 
			// The event fires on every assignment, even when the new state equals the old one.
			_ProductState = value;

			if (OnProductStateChanged != null)
			{
				OnProductStateChanged();
			}
		}
	}

	public event BasicDelegate OnProductStateChanged;


	protected override void Init ()
	{
		base.Init();

		// Runs from Awake or the first Instance access, whichever initializes the singleton.
		// Reading Instance here also initializes PurchasingManager if it is not yet initialized.
		PurchasingManager.Instance.OnTransactionFailed += HandleTransactionFailed;
		PurchasingManager.Instance.OnVerificationSucceeded += HandleVerificationSucceeded;
		PurchasingManager.Instance.OnVerificationFailed += HandleVerificationFailed;
		PurchasingManager.Instance.OnVerificationError += HandleVerificationError;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();

		// only unhook if the purchasing manager is still initialized, so it isn't recreated during teardown
		if ( PurchasingManager.Initialized ) 
		{
			PurchasingManager.Instance.OnTransactionFailed -= HandleTransactionFailed;
			PurchasingManager.Instance.OnVerificationSucceeded -= HandleVerificationSucceeded;
			PurchasingManager.Instance.OnVerificationFailed -= HandleVerificationFailed;
			PurchasingManager.Instance.OnVerificationError -= HandleVerificationError;
		}
	}

	public void LoadProducts()
	{
		StartCoroutine(LoadProductsInternal());
	}

	public void PurchaseProduct(string productID)
	{
		StartCoroutine(PurchaseProductInternal(productID));
	}

	/// <summary>
	/// Not tied to a PurchasingManager event. It is called directly at the start of each purchase
	/// coroutine.
	/// </summary>
	protected virtual void HandleTransactionBegan(string productIdentifier)
	{
	}

	protected virtual void HandleTransactionFailed(string productIdentifier, string transactionIdentifier, int errorCode)
	{
	}

	protected virtual void HandleVerificationSucceeded(string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse)
	{
	}

	protected virtual void HandleVerificationFailed(string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse)
	{
	}

	protected virtual void HandleVerificationError(string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse)
	{
	}

	private IEnumerator LoadProductsInternal()
	{
		// Skipping while Loading keeps a second LoadProducts call from restarting a load in
		// progress.
		if (ProductState == State.Loading )
		{
			yield break;
		}

		ProductState = State.Loading;
	}

	private IEnumerator PurchaseProductInternal(string productID)
	{
		// The hook runs before the request is built, so overrides see every purchase attempt,
		// including ones that later fail.
		HandleTransactionBegan(productID);

		PurchaseProductRequest purchaseRequest = new PurchaseProductRequest(productID);
		// The coroutine yields the value returned by Send, so Unity holds it there before the
		// coroutine ends.
		yield return purchaseRequest.Send();
	}
}
}
