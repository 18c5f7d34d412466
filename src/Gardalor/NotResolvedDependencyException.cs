/*
 * Defines exceptions for a dependency that could not be resolved. The message names the owning
 * type, the dependency type and the member. The generic form takes both types from its type
 * arguments and accepts the member either as a string or as a lambda such as () => _logger, from
 * which it reads the name. The non-generic form takes the types directly. Both keep the
 * serialization constructor of GardalorException.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Gardalor
{
    [Serializable]
    [GardalorSerializable]
    public class NotResolvedDependencyException<TSourceType, TDependencyType> : GardalorException
    {
        public NotResolvedDependencyException(Expression<Func<TDependencyType>> propertyOrFieldName)
            : this(typeof(TSourceType), typeof(TDependencyType), GetPropertyName(propertyOrFieldName))
        {
        }

        public NotResolvedDependencyException(string propertyOrFieldName)
            : this(typeof (TSourceType), typeof (TDependencyType), propertyOrFieldName)
        {
        }

        protected NotResolvedDependencyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private NotResolvedDependencyException(Type sourceType, Type dependencyType, string propertyOrFiledName)
            : base(
                string.Format("Not resolved dependency in type {0}; type of = {1}.", sourceType, dependencyType) +
                " propertyOrFiledName = " + propertyOrFiledName + ".")
        {
        }

        private static string GetPropertyName<T>(Expression<Func<T>> expr)
        {
            // The cast throws InvalidCastException when the lambda body is not a plain member
            // access, for example () => GetLogger().
            var body = (MemberExpression)expr.Body;

            return body.Member.Name;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class NotResolvedDependencyException : GardalorException
    {
        public NotResolvedDependencyException(Type sourceType, Type dependencyType, string propertyOrFiledName)
            : base(
                string.Format("Not resolved dependency in type {0}; type of = {1}.", sourceType, dependencyType) +
                " propertyOrFiledName = " + propertyOrFiledName + ".")
        {
        }

        protected NotResolvedDependencyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
