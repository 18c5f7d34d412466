/*
 * After deserialization, walks an object graph by reflection and calls OnDeserialization on each
 * visited object that implements IDeserializationCallback, passing in the object or collection
 * that holds it. FixupObject reads every instance field whose declared type is not primitive and
 * hands each non-null value to FixupValue. FixupValue runs the callback first, then recurses:
 * dictionaries go through FixupDictionary, other enumerables through FixupEnumerable, and anything
 * else back through FixupObject. Exceptions are caught and logged one field at a time, so a
 * failure in one field does not stop the walk over the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

public static class DeserializationFixer
{
    /// <summary>
    /// Matching both the open generic IDictionary&lt;,&gt; and the non-generic IDictionary makes
    /// Dictionary&lt;K,V&gt; and Hashtable both count as dictionaries.
    /// </summary>
    private static readonly Type[] DictionaryTypes = new[]
                                                     {
                                                         typeof(IDictionary<,>),
                                                         typeof(System.Collections.IDictionary)
                                                     };

    public static void FixupObject(object obj)
    {
        Type objType = obj.GetType();
        // This call does not return private fields declared in base classes, so those fields are
        // not visited.
        FieldInfo[] fieldInfos = objType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (FieldInfo fieldInfo in fieldInfos)
        {
            try
            {
                // This tests the declared type. A primitive boxed in an object field gets past
                // this check and is dropped in FixupValue instead.
                if (fieldInfo.FieldType.IsPrimitive)
                {
                    continue;
                }

                object fieldValue = fieldInfo.GetValue(obj);
                if (fieldValue == null)
                {
                    continue;
                }

                FixupValue(fieldValue, obj);
            }
            catch (Exception e)
            {
                LogHost.LogException(e, string.Format("Не удалось полностью десериализовать поле {0} в объекте {1}", fieldInfo.Name, objType.Name));
            }
        }
    }

    private static void FixupValue(object deserializingFieldValue, object parent)
    {
        Type fieldType = deserializingFieldValue.GetType();
        if (fieldType.IsPrimitive)
        {
            return;
        }

        // The callback runs before the value's own contents are walked, so OnDeserialization sees
        // children that are not yet fixed up.
        if (IsDeserializationCallback(fieldType))
        {
            InvokeDeserializationCallback(deserializingFieldValue, parent);
        }

        // Dictionaries are tested first because every dictionary is also enumerable.
        if (IsDictionary(fieldType))
        {
            FixupDictionary(fieldType, deserializingFieldValue);
        }
        else if (IsEnumerable(fieldType))
        {
            FixupEnumerable(fieldType, deserializingFieldValue);
        }
        else
        {
            FixupObject(deserializingFieldValue);
        }
    }

    private static void InvokeDeserializationCallback(object deserializingFieldValue, object parent)
    {
        var callback = deserializingFieldValue as IDeserializationCallback;
        if (callback != null)
        {
            callback.OnDeserialization(parent);
        }
    }

    private static bool IsDeserializationCallback(Type type)
    {
        return typeof(IDeserializationCallback).IsAssignableFrom(type);
    }

    private static bool IsDictionary(Type type)
    {
        return type.GetInterfaces().Any(x => DictionaryTypes.Any(q => x == q || (x.IsGenericType && q == x.GetGenericTypeDefinition())));
    }

    private static bool IsEnumerable(Type type)
    {
        return typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
    }

    private static void FixupDictionary(Type fieldType, object deserializingFieldValue)
    {
        // Dictionary<string, Foo> gives string and Foo. Hashtable gives no arguments, so both
        // checks below are skipped: IsEnumerable(null) returns false.
        Type[] genericArguments = fieldType.GetGenericArguments();
        var fstElement = genericArguments.FirstOrDefault();
        // Keys are walked only when the key type is itself enumerable. For example, with string
        // keys each key reaches FixupEnumerable, which returns at once because string has no
        // element type.
        if (IsEnumerable(fstElement))
        {
            var keysProp = fieldType.GetProperty("Keys");
            foreach (object element in (System.Collections.IEnumerable)keysProp.GetValue(deserializingFieldValue, null))
            {
                if (element == null)
                {
                    continue;
                }

                // The dictionary, not the object that holds it, becomes the parent passed to the
                // callback.
                FixupValue(element, deserializingFieldValue);
            }
        }

        var lstElement = genericArguments.LastOrDefault();
        // Values are walked for any non-primitive value type. Dictionary<int, int> is skipped
        // entirely.
        if (lstElement != null && !lstElement.IsPrimitive)
        {
            var valuesProp = fieldType.GetProperty("Values");

            foreach (object element in (System.Collections.IEnumerable)valuesProp.GetValue(deserializingFieldValue, null))
            {
                if (element == null)
                {
                    continue;
                }

                FixupValue(element, deserializingFieldValue);
            }
        }
    }

    private static void FixupEnumerable(Type fieldType, object deserializingFieldValue)
    {
        Type elemType = GetElementType(fieldType);
        if (elemType == null || elemType.IsPrimitive)
        {
            return;
        }

        foreach (object element in (System.Collections.IEnumerable)deserializingFieldValue)
        {
            if (element == null)
            {
                continue;
            }

            FixupValue(element, deserializingFieldValue);
        }
    }

    private static Type GetElementType(Type type)
    {
        // Generic collections give their first type argument and arrays give their element type. A
        // non-generic collection such as ArrayList, or a string, gives null and is skipped.
        if (type.IsGenericType)
        {
            return type.GetGenericArguments().FirstOrDefault();
        }

        return type.GetElementType();
    }
}
