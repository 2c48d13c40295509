/*
 * Sends an order-dependent "getLocalBaseList" request with no payload and accepts the reply
 * without reading it. On completion it only logs a warning that points to
 * GetInterestingPlayerListLogic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetLocalBaseListLogic : TransactionLogic
{
	public List<LiteBaseData> m_bases;

	public GetLocalBaseListLogic()
		: base(TransactionLogic.eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "getLocalBaseList";
	}

	protected override void GetData(Hashtable ht)
	{
	}

	protected override void Apply()
	{
		Debug.LogWarning("LEGACY - Use GetInterestingPlayerListLogic");
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
