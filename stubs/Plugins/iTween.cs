// Stand-in for the iTween tweening library: every tween completes at once (end value applied, onupdate/oncomplete sent).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public class iTween
{
	public enum EaseType
	{
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutSine,
		linear,
	}

	/// <summary>Pairs the arguments into a table: key, value, key, value, ...</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		// A trailing odd argument is dropped without a message; iTween itself logs an error for an
		// odd count and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Sends "to" once to the "onupdate" method, then "oncomplete".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = Clean(args);
		if (args.Contains("onupdate") && args.Contains("to")) {
			GameObject receiver = args["onupdatetarget"] as GameObject ?? target;
			Send(receiver, (string)args["onupdate"], args["to"]);
		}
		Complete(target, args);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		args = Clean(args);
		bool isLocal = IsLocal(args);
		Vector3 position = isLocal ? target.transform.localPosition : target.transform.position;
		if (args.Contains("path")) {
			Vector3[] points = args["path"] as Vector3[];
			Transform[] transforms = args["path"] as Transform[];
			if (points != null && points.Length > 0) {
				// Only the last point counts, so the object jumps straight there; iTween moves it
				// through every point in turn.
				position = points[points.Length - 1];
			} else if (transforms != null && transforms.Length > 0) {
				position = transforms[transforms.Length - 1].position;
			}
		} else if (args.Contains("position")) {
			position = ToVector(args["position"], position);
		} else {
			position = Axes(args, position);
		}
		SetPosition(target, position, isLocal);
		Complete(target, args);
	}

	/// <summary>Moves by "amount" or x/y/z in the object's own space, as iTween does by default.</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		args = Clean(args);
		Vector3 amount = args.Contains("amount") ? (Vector3)args["amount"] : Axes(args, Vector3.zero);
		Space space = args.Contains("space") ? (Space)args["space"] : Space.Self;
		target.transform.Translate(amount, space);
		Complete(target, args);
	}

	/// <summary>Sets the position at once; MoveUpdate has no callbacks.</summary>
	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		args = Clean(args);
		bool isLocal = IsLocal(args);
		Vector3 position = isLocal ? target.transform.localPosition : target.transform.position;
		position = args.Contains("position") ? ToVector(args["position"], position) : Axes(args, position);
		SetPosition(target, position, isLocal);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		args = Clean(args);
		Vector3 scale = target.transform.localScale;
		scale = args.Contains("scale") ? ToScale(args["scale"], scale) : Axes(args, scale);
		target.transform.localScale = scale;
		Complete(target, args);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		args = Clean(args);
		bool isLocal = IsLocal(args);
		Vector3 angles = isLocal ? target.transform.localEulerAngles : target.transform.eulerAngles;
		if (args.Contains("rotation")) {
			Transform t = args["rotation"] as Transform;
			angles = t != null ? t.eulerAngles : (Vector3)args["rotation"];
		} else {
			angles = Axes(args, angles);
		}
		if (isLocal) {
			target.transform.localEulerAngles = angles;
		} else {
			target.transform.eulerAngles = angles;
		}
		Complete(target, args);
	}

	/// <summary>A shake ends where it started, so only "oncomplete" is sent.</summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		args = Clean(args);
		Complete(target, args);
	}

	/// <summary>Nothing is ever running, so there is nothing to stop.</summary>
	public static void Stop(GameObject target)
	{
	}

	//-----------------------------------

	// iTween reads its keys in lower case.
	static Hashtable Clean(Hashtable args)
	{
		Hashtable clean = new Hashtable(args.Count);
		foreach (DictionaryEntry entry in args) {
			string key = entry.Key as string;
			// Values keep their own type here; iTween also turns int and double values into float,
			// which ToFloat and Send make up for.
			clean[key != null ? key.ToLowerInvariant() : entry.Key] = entry.Value;
		}
		return clean;
	}

	static bool IsLocal(Hashtable args)
	{
		return args.Contains("islocal") && (bool)args["islocal"];
	}

	static Vector3 Axes(Hashtable args, Vector3 v)
	{
		if (args.Contains("x")) v.x = ToFloat(args["x"]);
		if (args.Contains("y")) v.y = ToFloat(args["y"]);
		if (args.Contains("z")) v.z = ToFloat(args["z"]);
		return v;
	}

	static float ToFloat(object value)
	{
		return Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}

	static Vector3 ToVector(object value, Vector3 fallback)
	{
		Transform t = value as Transform;
		if (t != null) {
			return t.position;
		}
		return value is Vector3 ? (Vector3)value : fallback;
	}

	static Vector3 ToScale(object value, Vector3 fallback)
	{
		Transform t = value as Transform;
		if (t != null) {
			return t.localScale;
		}
		return value is Vector3 ? (Vector3)value : fallback;
	}

	static void SetPosition(GameObject target, Vector3 position, bool isLocal)
	{
		if (isLocal) {
			target.transform.localPosition = position;
		} else {
			target.transform.position = position;
		}
	}

	static void Complete(GameObject target, Hashtable args)
	{
		string method = args["oncomplete"] as string;
		if (string.IsNullOrEmpty(method)) {
			return;
		}
		GameObject receiver = args["oncompletetarget"] as GameObject ?? target;
		if (args.Contains("oncompleteparams")) {
			Send(receiver, method, args["oncompleteparams"]);
		} else {
			receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
	}

	// A number is handed over in the type the receiving method takes (iTween's values are floats,
	// some receivers take int).
	static void Send(GameObject receiver, string method, object value)
	{
		if (value is IConvertible && !(value is string) && !(value is Enum)) {
			foreach (MonoBehaviour behaviour in receiver.GetComponents<MonoBehaviour>()) {
				Type parameterType = ParameterType(behaviour.GetType(), method);
				if (parameterType != null) {
					if (parameterType.IsPrimitive && parameterType != typeof(bool) && parameterType != value.GetType()) {
						// Convert.ChangeType rounds to nearest, ties to even: a float 2.5 sent to
						// an int parameter arrives as 2, and 3.7 as 4.
						value = Convert.ChangeType(value, parameterType, CultureInfo.InvariantCulture);
					}
					break;
				}
			}
		}
		receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	static Type ParameterType(Type type, string method)
	{
		for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType) {
			foreach (MethodInfo info in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				ParameterInfo[] parameters = info.GetParameters();
				if (info.Name == method && parameters.Length == 1) {
					return parameters[0].ParameterType;
				}
			}
		}
		return null;
	}
}
