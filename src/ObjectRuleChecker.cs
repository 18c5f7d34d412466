using Gardalor.Config;
using System;

/// <summary>
/// Обрезает модели объектов, которые нельзя сохранить или использовать из-за ошибок в конфигурации
/// Truncator.Client: http://www.dofactory.com/Patterns/PatternFlyweight.aspx?product=visualstudio
/// </summary>
public sealed class ObjectRuleChecker
{
    private readonly ObjectRuleFactory _ruleFactory;

    public ObjectRuleChecker(ChannelsConfig channelsConfig)
    {
        if (channelsConfig == null)
        {
            throw new ArgumentNullException("channelsConfig");
        }

        this._ruleFactory = new ObjectRuleFactory(channelsConfig);
    }

    /// <summary>
    /// Удаляет из модели <paramref name="model"/> подобъекты, которые недоступны по каким-либо проверкам
    /// </summary>
    /// <returns>
    /// True: всё осталось на месте и модель нормальная
    /// False: модель объекта оказалась недопустимой и должна быть сброшена
    /// </returns>
    public Boolean PassesRules(ObjectModel2 model)
    {
        ObjectRule rule = this._ruleFactory.GetRule(model.GetType());
        // Types with no registered rule always pass; the rule may change the model, removing
        // children from groups, before the answer is given.
        return rule == null || !rule.ShouldExclude(model);
    }
}
