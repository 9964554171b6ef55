// Stand-in for Unity's bridge to Java (AndroidJavaObject, AndroidJavaClass): a Java class name
// resolves to the stand-in class of that full name in stubs/, whose static members are called by name.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		readonly Type type;

		internal AndroidJavaObject(string className, Type type)
		{
			this.className = className;
			this.type = type;
		}

		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
		public T GetStatic<T>(string fieldName) { return (T)type.GetField(fieldName).GetValue(null); }
		public void Dispose() { }
		public override string ToString() { return className; }

		object Invoke(string methodName, object[] args)
		{
			MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
			if (method == null)
				throw new MissingMethodException("java.lang.NoSuchMethodError: " + className + "." + methodName);
			return method.Invoke(null, args);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className, typeof(AndroidJavaClass).Assembly.GetType(className)
				?? throw new TypeLoadException("java.lang.ClassNotFoundException: " + className)) { }
	}
}
