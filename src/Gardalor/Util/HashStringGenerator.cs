/*
 * Builds a string from an object graph by reflection, appending simple property values and
 * recursing into collections and nested objects. GetHashString and GetHashStringOfIEnumerable call
 * each other and share a per-thread list of objects being visited, so a reference cycle ends in an
 * empty string instead of endless recursion. Values are joined with no separator, and any
 * exception inside one object's walk empties that object's part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using JetBrains.Annotations;

namespace Gardalor.Util
{
    public static class HashStringGenerator
    {
        [ThreadStatic]
        private static List<object> _inProgress;

        [Pure]
        public static string GetHashString<T>(T obj, List<string> ignore)
            where T : class
        {
            StringBuilder builder = new StringBuilder();

            if (_inProgress == null)
                _inProgress = new List<object>();
            // An object already on the path contributes an empty string. This return comes before
            // the try, so the finally never pops an entry this call did not push.
            if (_inProgress.Any(o => ReferenceEquals(o, obj)))
                return string.Empty;
            _inProgress.Add(obj);

            try
            {
                Type objType = obj.GetType();

                // Only readable, non-indexed public instance properties whose names are not in
                // ignore are used, and the same ignore list applies at every nesting level.
                IEnumerable<PropertyInfo> props = objType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(
                    p => p.CanRead && !ignore.Contains(p.Name) && p.GetIndexParameters().Length == 0);

                foreach (PropertyInfo prop in props)
                {
                    PropertyInfo propInfoFromObj = objType.GetProperty(prop.Name);
                    object value;
                    try
                    {
                        value = propInfoFromObj?.GetValue(obj, null);
                    }
                    catch
                    {
                        // A getter that throws is treated like null, and the property is skipped.
                        value = null;
                    }

                    if (value == null)
                        continue;

                    if (prop.PropertyType.IsSimpleType())
                    {
                        builder.Append(value);
                    }
                    else if (value is IEnumerable)
                    {
                        builder.Append(GetHashStringOfIEnumerable(value as IEnumerable, ignore));
                    }
                    else
                    {
                        builder.Append(GetHashString(value, ignore));
                    }
                }
            }
            catch
            {
                builder.Clear();
            }
            finally
            {
                _inProgress.RemoveAt(_inProgress.Count - 1);
            }

            return builder.ToString();
        }

        private static string GetHashStringOfIEnumerable<T>(T objArray, List<string> ignore)
            where T : IEnumerable
        {
            StringBuilder builder = new StringBuilder();

            try
            {
                IEnumerator objEnumerator = objArray.GetEnumerator();
                // Any exception from the enumerator, Reset included, is caught below and empties
                // this collection's part.
                objEnumerator.Reset();
                while (objEnumerator.MoveNext())
                {
                    if (objEnumerator.Current == null)
                        continue;

                    if (objEnumerator.Current.GetType().IsSimpleType())
                    {
                        builder.Append(objEnumerator.Current);
                        continue;
                    }

                    string appendData = GetHashString(objEnumerator.Current, ignore);
                    builder.Append(appendData);
                }
            }
            catch
            {
                builder.Clear();
            }

            return builder.ToString();
        }
    }
}
