// Builds the scene as Unity would load it: every root object is made inactive, filled with its
// components and serialized fields, then the roots are activated in order (Awake, OnEnable; Start
// on the first frame). SceneManager.LoadScene builds it anew.
using System.Collections.Generic;
using UnityEngine;

public static class Scene
{
	public static void Start()
	{
		EngineLoop.SceneLoader = name => Build();
		Build();
	}

	private static void Build()
	{
		var roots = new List<GameObject>();
		SceneGame.Build(roots);
		SceneUI.Build(roots);
		SceneShops.Build(roots);
		foreach (var root in roots)
			root.SetActive(true);
	}
}

public static class Show
{
	public static void Print()
	{
		SceneUI.Print();
		SceneGame.Print();
		SceneShops.Print();
	}
}
