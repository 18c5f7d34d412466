namespace Gardalor.Action_
{
    /// <summary>
    /// Имя действия, заданное ключом локализации; Value переводится перед показом.
    /// </summary>
    public class ActionGUILocalizedName : ActionGUIName
    {
        public ActionGUILocalizedName(string localizationKey) : base(localizationKey)
        {
        }
    }
}
