using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Walks an object graph after deserialization and calls IDeserializationCallback.OnDeserialization
/// on nested objects, passing the container as sender.
/// </summary>
public static class DeserializationWalker
{
    static readonly Type[] DictionaryTypes = new Type[] {
        typeof(IDictionary<,>),  // any dictionary
        typeof(IDictionary),  // non-generic dictionary    
    };

    /// <summary>
    /// Takes only fields declared on the runtime type, not private fields of base classes. There is
    /// no cycle detection, so cyclic graphs recurse until the stack overflows.
    /// </summary>
    public static void WalkObjectFields(object obj)
    {
        var myType = obj.GetType();

        // Get all the fields of this object
        var fields = myType.GetFields(
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

        // for each field
        foreach (var field in fields)
        {
            // A failure in one field is logged and the remaining fields are still walked.
            try
            {
                // Ignore primitive types
                if (field.FieldType.IsPrimitive)
                {
                    continue;
                }

                // Get the value of the field
                var childObject = field.GetValue(obj);
                if (childObject == null)
                {
                    continue;
                }

                // Start the deserialization for this sub-object
                WalkChild(childObject, obj);

            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, String.Format(
                    "Failed to fully deserialize the field {0} In the object {1}", field.Name,
                    myType.Name));
            }
            // next field
        }
    }

    /// <summary>
    /// Strings are non-primitive IEnumerable with char items, so WalkEnumerable stops at them.
    /// </summary>
    static void WalkChild(object child, object sender)
    {
        WalkChild(child, sender, true);
    }

    static void WalkChild(object child, object sender, bool invokeCallback)
    {
        var cType = child.GetType();
        if (cType.IsPrimitive)
        {
            return;
            // Ignore primitive types
        }

        // If this is a deserialized object we recall deserialization
        if (invokeCallback && IsDeserializationCallback(cType))
        {
            InvokeOnDeserialization(child, sender);
        }

        // If the field inherit from IDictionary
        if (IsDictionary(cType))
        {
            // Dictionaries return here, so their own fields are not walked.
            WalkDictionary(cType, child);
            return;
        }

        // If the field is derived from IEnumerable
        if (IsEnumerable(cType))
        {
            WalkEnumerable(cType, child);
            return;
        }

        // "Normal type: Start deserialization of his child fields
        WalkObjectFields(child);
    }

    static void InvokeOnDeserialization(object obj, object sender)
    {
        // This object is a deserialized first
        var de = obj as IDeserializationCallback;
        if (de != null)
        {
            de.OnDeserialization(sender);
        }
    }

    static bool IsDeserializationCallback(Type type)
    {
        return typeof(IDeserializationCallback).IsAssignableFrom(type);
    }

    /// <summary>
    /// Matches both the generic IDictionary&lt;,&gt; and the non-generic IDictionary through
    /// implemented interfaces.
    /// </summary>
    static bool IsDictionary(Type type)
    {
        // The object inherit from IDictionary
        return type.GetInterfaces().Any(x =>
                                     DictionaryTypes.Any(t => t == x
                                                                           || x.IsGenericType &&
                                                                           t == x.GetGenericTypeDefinition()));
    }

    static bool IsEnumerable(Type type)
    {
        return typeof(IEnumerable).IsAssignableFrom(type);
    }

    static void WalkDictionary(Type type, object dictionary)
    {
        // For a non-generic dictionary type both arguments are null, and IsEnumerable(null)
        // throws; the caller's catch logs it.
        var genericParameterTypes = type.GetGenericArguments();

        var keyType = genericParameterTypes.FirstOrDefault();
        var valueType = genericParameterTypes.LastOrDefault();

        // Scan each key of the dictionary
        if (IsEnumerable(keyType))
        {
            foreach (var childObject in (IEnumerable)dictionary.GetType().GetProperty("Keys").GetValue(dictionary, null))
            {
                if (childObject != null)
                {
                    WalkChild(childObject, dictionary);
                }
            }
        }

        // Scan each value of the dictionary
        if (valueType != null && !valueType.IsPrimitive)
        {
            foreach (var childObject in (IEnumerable)dictionary.GetType().GetProperty("Values").GetValue(dictionary, null))
            {
                if (childObject != null)
                {
                    WalkChild(childObject, dictionary);
                }
            }
        }
    }

    static void WalkEnumerable(Type type, object collection)
    {
        // Only the first generic argument is used, and non-generic, non-array collections yield
        // null and are skipped.
        var itemType = GetItemType(type);
        if (itemType == null || itemType.IsPrimitive)
        {
            return;
        }

        // If this is a deserialized container we first recall deserialization
        if (IsDeserializationCallback(itemType))
        {
            foreach (var o in (IEnumerable)collection)
            {
                InvokeOnDeserialization(o, collection);
            }
        }

        // Scan each child element
        foreach (var o in (IEnumerable)collection)
        {
            if (o != null)
            {
                WalkChild(o, collection, !IsDeserializationCallback(itemType));
            }
        }
    }

    static Type GetItemType(Type type)
    {
        Type itemType;
        // List<>
        if (type.IsGenericType)
        {
            itemType = type.GetGenericArguments().FirstOrDefault();
        }
        else
        {
            // Array
            itemType = type.GetElementType();
        }

        return itemType;
    }
}
