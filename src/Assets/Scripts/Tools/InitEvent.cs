using System;
using UnityEngine;

namespace Assets.Scripts.Tools {
	/// <summary>
	/// One-shot event. Handlers added before FireEvents wait, and those added after it run at once.
	/// </summary>
	public class InitEvent {
		private event Action onInit;
		private bool inited = false;

		/// <summary>
		/// A null left side is replaced by a new, unfired instance, so "evt += h" still works but
		/// logs an error.
		/// </summary>
		public static InitEvent operator +(InitEvent c1, Action x) {
			if (c1 == null) {
				c1 = new InitEvent();
				Debug.LogError("InitEvent must be initialized");
			}
			if (c1.inited) {
				x();
			} else {
				c1.onInit += x;
			}
			return c1;
		}

		/// <summary>
		/// Returns c1 even when no handler is left, so "evt -= h" keeps the field and its fired
		/// state. c1 must not be null.
		/// </summary>
		public static InitEvent operator -(InitEvent c1, Action x) {
			c1.onInit -= x;
			return c1;
		}

		public void FireEvents() {
			if (inited) {
				Debug.LogError("Double init!");
			} else {
				inited = true;
			}
			if (onInit != null) {
				onInit();
			}

			onInit = null;
		}
	}

	public class InitEvent<T> {
		private event Action<T> onInit;
		private bool inited = false;
		private T param;

		public static InitEvent<T> operator +(InitEvent<T> c1, Action<T> x) {
			if (c1 == null) {
				c1 = new InitEvent<T>();
				Debug.LogError("InitEvent must be initialized");
			}
			if (c1.inited) {
				x(c1.param);
			} else {
				c1.onInit += x;
			}
			return c1;
		}

		public static InitEvent<T> operator -(InitEvent<T> c1, Action<T> x) {
			c1.onInit -= x;
			return c1;
		}

		/// <summary>
		/// A repeated call still overwrites param, so later subscribers receive the newest value.
		/// </summary>
		public void FireEvents(T param) {
			if (inited) {
				Debug.LogError("Double init!");
			}
			this.param = param;

			inited = true;

			if (onInit != null) {
				onInit(param);
			}

			onInit = null;
		}
	}
}
