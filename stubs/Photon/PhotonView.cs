// Stand-in for the network library (Photon PUN classic): PhotonView, its view id registry and RPC dispatch (offline: all at once, locally).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Registers views by id in a static table and invokes each RPC locally, at once, on every
/// component of this GameObject that has a matching [PunRPC] method.
/// </summary>
public class PhotonView : MonoBehaviour
{
	private static Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	private static Dictionary<Type, Dictionary<string, List<MethodInfo>>> rpcMethods = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

	// Plain fields, so that Instantiate copies them from the prefab template (see PhotonNetwork.DoInstantiate).
	internal int viewIdField;
	internal PhotonPlayer ownerField;
	public object[] instantiationData;

	public int viewID
	{
		get { return viewIdField; }
		set
		{
			PhotonView registered;
			if (viewIdField != 0 && views.TryGetValue(viewIdField, out registered) && registered == this)
				views.Remove(viewIdField);
			viewIdField = value;
			if (value != 0)
				views[value] = this;
		}
	}

	public PhotonPlayer owner
	{
		get { return ownerField; }
	}

	// One machine: an owned view is always the local player's.
	public bool isMine
	{
		get { return ownerField != null || PhotonNetwork.isMasterClient; }
	}

	// A view placed in scene or level data gets a fresh scene id.
	private void Awake()
	{
		if (viewIdField == 0)
			viewIdField = PhotonNetwork.AllocateViewID(0);
		viewID = viewIdField;
	}

	private void OnDestroy()
	{
		PhotonView registered;
		if (views.TryGetValue(viewIdField, out registered) && registered == this)
			views.Remove(viewIdField);
	}

	public static PhotonView Find(int viewID)
	{
		PhotonView view;
		if (!views.TryGetValue(viewID, out view))
			return null;
		if (view == null)
		{
			views.Remove(viewID);
			return null;
		}
		return view;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered)
			return;
		if (parameters == null)
			parameters = new object[] { null };
		bool found = false;
		foreach (MonoBehaviour mono in GetComponents<MonoBehaviour>())
		{
			MethodInfo method = FindRpcMethod(mono.GetType(), methodName, parameters);
			if (method == null)
				continue;
			found = true;
			object result;
			try
			{
				result = method.Invoke(mono, parameters);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (result is IEnumerator)
				mono.StartCoroutine((IEnumerator)result);
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewIdField + " has no [PunRPC] method " + methodName + " taking " + parameters.Length + " matching parameters.");
	}

	private static MethodInfo FindRpcMethod(Type type, string methodName, object[] parameters)
	{
		Dictionary<string, List<MethodInfo>> byName;
		if (!rpcMethods.TryGetValue(type, out byName))
		{
			byName = new Dictionary<string, List<MethodInfo>>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!m.IsDefined(typeof(PunRPC), false))
						continue;
					List<MethodInfo> list;
					if (!byName.TryGetValue(m.Name, out list))
						byName[m.Name] = list = new List<MethodInfo>();
					list.Add(m);
				}
			}
			rpcMethods[type] = byName;
		}
		List<MethodInfo> candidates;
		if (!byName.TryGetValue(methodName, out candidates))
			return null;
		foreach (MethodInfo m in candidates)
		{
			if (ParametersMatch(m.GetParameters(), parameters))
				return m;
		}
		return null;
	}

	// A null argument matches any reference type; otherwise the argument must be of the parameter's type.
	private static bool ParametersMatch(ParameterInfo[] infos, object[] parameters)
	{
		// Unlike PUN, the argument count must equal the parameter count, so an RPC method with a
		// trailing PhotonMessageInfo parameter is never matched.
		if (infos.Length != parameters.Length)
			return false;
		for (int i = 0; i < infos.Length; i++)
		{
			Type type = infos[i].ParameterType;
			if (parameters[i] == null)
			{
				if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
					return false;
			}
			else if (!type.IsInstanceOfType(parameters[i]))
			{
				return false;
			}
		}
		return true;
	}
}
