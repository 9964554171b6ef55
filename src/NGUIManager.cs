using System;
using System.Collections.Generic;

namespace jalriNor.Unity
{
	/// <summary>
	/// Holds the game's screen states, one of each type, made on first request.
	/// </summary>
	public class NGUIManager
	{
		private static NGUIManager mInstance;
		public static NGUIManager Instance
		{
			get
			{
				if (mInstance == null)
					mInstance = new NGUIManager();
				return mInstance;
			}
		}

		private readonly Dictionary<Type, object> states = new Dictionary<Type, object>();

		public T GetState<T>() where T : new()
		{
			if (!states.ContainsKey(typeof(T)))
				states[typeof(T)] = new T();
			return (T)states[typeof(T)];
		}
	}
}
