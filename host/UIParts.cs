// Scene parts of the UI canvas: a plain list binder (one row per item of a bound list, as the scene's list binders do) and the log of screen and window changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding;
using UnityEngine;

/// <summary>One row per item of the bound collection, cloned from Template (a row with a MockBinding BindingContext); pages of a ScrollSnapRect.</summary>
public class ListBinder : BindingBase
{
	public BindingInfo Source = new BindingInfo { BindingName = "DataSource", Filters = BindingFilter.Properties };
	public GameObject Template;
	IObservableCollection _list;
	readonly List<BindingContext> _rows = new List<BindingContext>();

	void Awake()
	{
		Init();
		Template.transform.SetParent(transform.parent, false);
		Template.SetActive(false);
	}

	public override void Init() { Source.Action = Bind; }

	void Bind(object data)
	{
		if (_list != null) { _list.OnObjectAdd -= Add; _list.OnObjectInsert -= Insert; _list.OnObjectRemove -= Remove; _list.OnClear -= Clear; }
		Clear();
		_list = data as IObservableCollection;
		if (_list != null) { _list.OnObjectAdd += Add; _list.OnObjectInsert += Insert; _list.OnObjectRemove += Remove; _list.OnClear += Clear; }
		if (data is IEnumerable items)
			foreach (var item in items.Cast<object>().ToList()) Add(item);
	}

	void Add(object item) => Insert(_rows.Count, item);

	void Insert(int index, object item)
	{
		var row = Instantiate(Template, transform);
		row.name = Template.name + " " + _rows.Count;
		row.transform.SetSiblingIndex(index);
		row.SetActive(true);
		var context = row.GetComponent<BindingContext>();
		context.DataInstance = item;
		_rows.Insert(Math.Min(index, _rows.Count), context);
	}

	void Remove(object item)
	{
		var row = _rows.FirstOrDefault(r => r.DataInstance == item);
		if (row == null) return;
		_rows.Remove(row);
		Drop(row);
	}

	void Clear()
	{
		foreach (var row in _rows) Drop(row);
		_rows.Clear();
	}

	static void Drop(BindingContext row)
	{
		row.DataInstance = null;
		row.gameObject.SetActive(false);
		Destroy(row.gameObject);
	}
}

/// <summary>Prints screen changes and window opens and closes as they happen.</summary>
public class UILog : MonoBehaviour
{
	readonly HashSet<UIWindow> _open = new HashSet<UIWindow>();

	void Awake()
	{
		UIScreenManager.instance.onUIScreenChanged += id => Console.WriteLine("[screen] " + id);
		foreach (var window in SceneUI.Windows)
		{
			window.onShownEvent += w => { if (_open.Add(w)) Console.WriteLine("[window] open " + w.Id); };
			window.onHiddenEvent += w => { if (_open.Remove(w)) Console.WriteLine("[window] close " + w.Id); };
		}
	}
}
