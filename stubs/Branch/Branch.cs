// Stand-in for the Branch deep-link SDK: a session starts with no deep link, so the callback gets empty parameters.
using System.Collections.Generic;
using UnityEngine;

public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);

public static class Branch
{
	public static void initSession(BranchCallbackWithParams callback)
	{
		Debug.Log("Branch.initSession: no deep link");
		callback(new Dictionary<string, object>(), null);
	}
}
