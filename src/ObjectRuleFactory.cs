using System;
using System.Collections.Generic;
using Gardalor.Config;

/// <summary>
/// Fabric flyweights of prunes GIS-object models
/// 
/// Truncator: http://www.dofactory.com/Patterns/PatternFlyweight.aspx?product=visualstudio
/// </summary>
internal sealed class ObjectRuleFactory
{
    private readonly Dictionary<Type, ObjectRule> _rules = new Dictionary<Type, ObjectRule>();

    public ObjectRuleFactory(ChannelsConfig channelsConfig)
    {
        if (channelsConfig == null)
        {
            throw new ArgumentNullException("channelsConfig");
        }

        this._rules.Add(typeof(CameraModel), new CameraExclusionRule(channelsConfig));
        this._rules.Add(typeof(IoModel), new IoExclusionRule(channelsConfig));
        // The group rule gets this factory so it can look up child rules, including itself for
        // nested groups; that works because the dictionary is read only after construction.
        this._rules.Add(typeof(GroupModel), new GroupExclusionRule(this));
    }

    /// <summary>
    /// Выдает усеченку для запрошенного типа объекта
    /// </summary>
    /// <remarks>
    /// <see cref="GetRule(System.Type)"/> must NEVER create new instances of <see cref="T:ObjectRule"/>.
    /// It must get instances only from <see cref="_rules"/>.
    /// </remarks>
    public ObjectRule GetRule(Type type)
    {
        // Lookup is by exact type, so a subclass of a registered model gets no rule and passes
        // unchecked.
        if (this._rules.ContainsKey(type))
        {
            return this._rules[type];
        }
        return null;
    }
}
