/*
 * A Json.NET contract resolver that keeps only writable members, so read-only properties are
 * neither written out nor expected back when this resolver is used.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

public class ContractResolver : DefaultContractResolver
{
    protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties( Type type, Newtonsoft.Json.MemberSerialization memberSerialization )
    {
        var properties = (List<Newtonsoft.Json.Serialization.JsonProperty>)base.CreateProperties ( type, memberSerialization );

        properties.RemoveAll ( RemoveUnwatedProperties );

        return properties;
    }

    /// <summary>
    /// Used as the RemoveAll predicate. Returning true drops the property, and a property is
    /// dropped exactly when Json.NET reports it cannot set it.
    /// </summary>
    private bool RemoveUnwatedProperties ( Newtonsoft.Json.Serialization.JsonProperty property )
    {
        if ( property.Writable == false )
        {
            return true;
        }

        return false;
    }
}
