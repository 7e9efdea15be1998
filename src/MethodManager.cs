using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One Update for many scripts: each registers its UpdateFast here in place of an Update of its own,
/// and every registered method is called once a frame.
/// </summary>
public class MethodManager : MonoBehaviour
{
	public static MethodManager singleton;

	public List<Action> methods = new List<Action>();

	void Awake()
	{
		singleton = this;
	}

	public void AddMethod(Action method)
	{
		methods.Add(method);
	}

	public void RemoveMethod(Action method)
	{
		methods.Remove(method);
	}

	void Update()
	{
		// Walks a copy, so a method may add or remove methods; one removed earlier this frame is skipped.
		foreach (Action method in methods.ToArray())
		{
			if (methods.Contains(method))
				method();
		}
	}
}
