/*
 * Lets handlers subscribe to a one-time initialisation signal whenever they like. A handler added
 * before FireEvents is queued, and one added afterwards runs immediately. The generic form also
 * stores the fired value for late subscribers. Both forms clear their handler list after firing.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Tools {
	public class InitEvent {
		private event Action onInit;
		private bool inited = false;

		/// <summary>
		/// Used as evt += h. A null target logs an error and is replaced by a new instance, so the
		/// assigned field ends up non-null.
		/// </summary>
		public static InitEvent operator +(InitEvent initEvent, Action handler) {
			if (initEvent == null) {
				initEvent = new InitEvent();
				Debug.LogError("InitEvent must be initialized");
			}
			if (initEvent.inited) {
				handler();
			} else {
				initEvent.onInit += handler;
			}
			return initEvent;
		}

		/// <summary>
		/// Returns initEvent even when no handler is left, so "evt -= h" keeps the field and its fired
		/// state. initEvent must not be null.
		/// </summary>
		public static InitEvent operator -(InitEvent initEvent, Action handler) {
			initEvent.onInit -= handler;
			return initEvent;
		}

		/// <summary>
		/// A repeat call logs an error. Handlers added after the first call already ran at once and
		/// were never queued.
		/// </summary>
		public void FireEvents() {
			if (inited) {
				Debug.LogError("Double init!");
			} else {
				inited = true;
			}
			if (onInit != null) {
				onInit();
			}

			// Clearing drops the handler references, so subscribers never need removing
			// afterwards.
			onInit = null;
		}
	}

	public class InitEvent<T> {
		private event Action<T> onInit;
		private bool inited = false;
		private T param;

		public static InitEvent<T> operator +(InitEvent<T> initEvent, Action<T> handler) {
			if (initEvent == null) {
				initEvent = new InitEvent<T>();
				Debug.LogError("InitEvent must be initialized");
			}
			if (initEvent.inited) {
				handler(initEvent.param);
			} else {
				initEvent.onInit += handler;
			}
			return initEvent;
		}

		public static InitEvent<T> operator -(InitEvent<T> initEvent, Action<T> handler) {
			initEvent.onInit -= handler;
			return initEvent;
		}

		/// <summary>
		/// A repeat call overwrites param, so later subscribers get the newest value.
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
