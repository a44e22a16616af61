// Stands in for the engine's AndroidJavaObject, AndroidJavaClass and AndroidJNI: there is no Java side, calls do nothing,
// except on the one Java helper stood in for here: Google's billing helper (GoogleBillingHelper.cs).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly GoogleBillingHelper m_Billing;

		public AndroidJavaObject(string className, params object[] args)
		{
			if (className != null && className.EndsWith(".iabWrapper", StringComparison.Ordinal) && args.Length > 1)
				m_Billing = new GoogleBillingHelper((string)args[1]);
		}

		public void Call(string methodName, params object[] args)
		{
			if (m_Billing != null)
				m_Billing.Call(methodName, args);
		}
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public sealed class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
