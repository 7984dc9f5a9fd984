/*
 * Converts between JSON text and flat string dictionaries with MiniJSON, and copies deserialized
 * JSON data onto object properties through reflection. Stack accuracy and cost calculations are
 * passed straight to FormationManager. SetProperties walks the JSON dictionary key by key and
 * handles primitive and string values, generic dictionaries and lists of primitive or string
 * items, nested objects through recursion, and arrays of objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MiniJSON;

using Jalvabex.Formation;

namespace Jalvabex.Quest
{
    public static class QuestUtil
    {
        public static int CalcStackAcc(int base_acc, int stack_num)
        {
            return FormationManager.CalcStackAcc(base_acc, stack_num);
        }

        public static int CalcStackCost(int stack_num)
        {
            return FormationManager.CalcStackCost(stack_num);
        }

        public static Dictionary<string, string> ConvertJson2Dictionary(string json)
        {
            // Gives null rather than an empty dictionary for null or empty input.
            if (string.IsNullOrEmpty(json)) { return null; }

            Dictionary<string, object> ret = Json.Deserialize(json) as Dictionary<string, object>;
            Dictionary<string, string> value = new Dictionary<string, string>();

            foreach (KeyValuePair<string, object> kvp in ret)
            {
                // Every value is flattened with ToString, so a JSON number such as 3 is stored as
                // "3".
                value.Add(kvp.Key.ToString(), kvp.Value.ToString());
            }

            return value;
        }

        public static string ConvertDictionary2Json(Dictionary<string, string> dic)
        {
            // Null or empty input gives an empty string rather than an empty JSON object.
            if (dic == null) { return string.Empty; }
            if (dic.Count <= 0) { return string.Empty; }

            string ret = Json.Serialize(dic);

            if (string.IsNullOrEmpty(ret)) { return string.Empty; }

            return ret;
        }

        /// <summary>
        /// クエストデータへデータを流し込みます
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="questObjectDictionary"></param>
        public static void SetProperties(object obj, Dictionary<string, object> questObjectDictionary, bool searchNonPublics = false)
        {
            if (obj == null || questObjectDictionary == null) { return; }

            foreach (string key in questObjectDictionary.Keys)
            {
                // Each key must match a property name exactly. Static properties are included, and
                // non-public ones only when searchNonPublics is set.
                BindingFlags bindingAttr = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
                if (searchNonPublics) { bindingAttr |= BindingFlags.NonPublic; }

                Type objType = obj.GetType();

                PropertyInfo objInfo = objType.GetProperty(key, bindingAttr);

                if (objInfo == null) { continue; }

                Type type = objInfo.PropertyType;

                object value = questObjectDictionary[key];

                if (type.IsPrimitive || type == typeof(string))// プリミティブ型か文字列型
                {

                    if (value == null) { continue; }
                    if (!value.GetType().IsPrimitive && value.GetType() != typeof(string)) { continue; }

                    // Convert.ChangeType narrows or converts the JSON value to the property's
                    // type, so a parsed whole number can fill an int property, and numeric text
                    // can fill a numeric property.
                    objInfo.SetValue(obj, Convert.ChangeType(value, type), null);
                }
                else if (type.IsGenericType) //ジェネリック型
                {
                    // This branch only matches when the property's generic definition is
                    // Dictionary<,> itself and the JSON value is an object. The dictionary is
                    // rebuilt from scratch and replaces the existing property value.
                    if (typeof(Dictionary<,>).IsAssignableFrom(type.GetGenericTypeDefinition()) &&
                        value is Dictionary<string, object>)
                    {
                        Dictionary<string, object> dic = value as Dictionary<string, object>;


                        Type[] types = type.GetGenericArguments();

                        if (types == null || types.Length != 2) { return; }

                        Type keyType = types[0];
                        Type valueType = types[1];

                        //keyType 制限
                        if (!keyType.IsPrimitive && keyType != typeof(string)) { continue; }

                        //valueType制限
                        if (!valueType.IsPrimitive && valueType != typeof(string)) { continue; }

                        object obj2 = Activator.CreateInstance(type);

                        Type ditionaryType = obj2.GetType();

                        MethodInfo methodInfo = ditionaryType.GetMethod("Add");

                        foreach (var dickey in dic.Keys)
                        {
                            object val = dic[dickey];
                            if (val == null) { continue; }

                            Type valType = val.GetType();

                            if (!valType.IsPrimitive && valType != typeof(string)) { continue; }

                            // Each JSON key and value is converted to the dictionary's key and
                            // value types. Null or non-primitive entries are skipped.
                            methodInfo.Invoke(obj2, new object[] { Convert.ChangeType(dickey, keyType), Convert.ChangeType(val, valueType) });
                        }

                        objInfo.SetValue(obj, obj2, null);
                    }
                    else if (typeof(List<>).IsAssignableFrom(type.GetGenericTypeDefinition()) && value is List<object>)
                    {
                        List<object> list = value as List<object>;

                        Type[] types = type.GetGenericArguments();

                        if (types == null || types.Length != 1) { return; }

                        Type valueType = types[0];

                        //valueType制限
                        if (!valueType.IsPrimitive && valueType != typeof(string)) { continue; }

                        object listObj = Activator.CreateInstance(type);

                        Type listType = listObj.GetType();

                        MethodInfo methodInfo = listType.GetMethod("Add");


                        foreach (object val in list)
                        {
                            if (val == null) { continue; }

                            Type valType = val.GetType();

                            if (!valType.IsPrimitive && valType != typeof(string)) { continue; }

                            methodInfo.Invoke(listObj, new object[] { Convert.ChangeType(val, valueType) } );   
                        }

                        objInfo.SetValue(obj, listObj, null);
                    }

                }
                else if (type.IsClass)
                {
                    // Strings never reach this branch, because the first branch handles them. A
                    // null or primitive JSON value clears a class-typed property.
                    if (value == null || value.GetType().IsPrimitive)
                    {
                        objInfo.SetValue(obj, null, null);
                    }
                    else if (value is Dictionary<string, object>)
                    {
                        // Nested objects are filled in place on the property's current value. A
                        // null current value leaves the data unused, and the recursive call
                        // searches public members only.
                        SetProperties(objInfo.GetValue(obj, null), value as Dictionary<string, object>);
                    }
                    else if (type.IsArray && value is List<object>)
                    {
                        List<object> list = value as List<object>;
                        Type elementType = type.GetElementType();
                        // The new array has the same length as the JSON list and is assigned to
                        // the property before it is filled. It is then read back, so the elements
                        // are filled on the array the property actually holds.
                        object obj2 = Activator.CreateInstance(type, new object[] { list.Count });
                        Type objType2 = obj2.GetType();
                        objInfo.SetValue(obj, obj2, null);
                        obj2 = objInfo.GetValue(obj, null);
                        if (obj2 == null) { return; }

                        int index = 0;
                        Array array = obj2 as Array;
                        for (int i = 0; i < array.Length; i++)
                        {
                            // Null reference-type elements are created before filling, and each
                            // element is stored back so value-type changes are kept.
                            // The index advances only on a match, so a non-object entry shifts
                            // later elements.
                            if (!(list[index] is Dictionary<string, object>)) { continue; }

                            object obj3 = array.GetValue(i);
                            if (obj3 == null) { obj3 = Activator.CreateInstance(elementType); }
                            SetProperties(obj3, list[index++] as Dictionary<string, object>);
                            array.SetValue(obj3, i);
                        }
                    }
                }
            }
        }
    }
}
