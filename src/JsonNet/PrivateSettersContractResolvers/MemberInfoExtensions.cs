/*
 * Tells whether a member is a property that has a setter. Private setters count too, because
 * GetSetMethod(true) also returns non-public accessors. Fields give false.
 */
using System;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace JsonNet.PrivateSettersContractResolvers
{
    // ReSharper disable once InconsistentNaming
    internal static class MemberInfoExtensions
    {
        internal static Boolean IsPropertyWithSetter(this MemberInfo member)
        {
            var property = member as PropertyInfo;
            if (property != null)
            {
                return property.GetSetMethod(true) != null;
            }

            return false;
        }
    }
}
