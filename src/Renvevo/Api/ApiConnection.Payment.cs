/*
 * Declares the payment part of the API connection, holding four private static slots of
 * HTTPRequestInstance's callback type that belong to the class as a whole rather than to any
 * single call.
 */
using BestHTTP;
using Renvevo.Api.Utilities;
using LitJson;
using UnityEngine;

// *******************************************************
// Payment API 

namespace Renvevo.Api
{
	public static partial class ApiConnection
	{
		public static partial class Payment
		{
            private static HTTPRequestInstance.Callback cachedCallback0;
            private static HTTPRequestInstance.Callback cachedCallback1;
            private static HTTPRequestInstance.Callback cachedCallback2;
            private static HTTPRequestInstance.Callback cachedCallback3;
		}
	}
}
