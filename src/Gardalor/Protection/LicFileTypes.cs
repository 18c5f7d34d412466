/*
 * Lists licence file types and tags three of them with a fixed GUID string in a Description
 * attribute.
 */
namespace Gardalor.Protection
{
    using System.ComponentModel;

    public enum LicFileTypes
    {
        [Description("8B7BAE0B-18AB-4D5C-A767-9186F75863A3")]
        Guardant,
        [Description("7E471F98-87B3-432B-B33F-9954EA35BC85")]
        HaspSmall,
        [Description("2F163388-DB51-4D9A-B2BA-E1E5E3F44E00")]
        HaspBig,
        /// <summary>
        /// Carries no Description, unlike the three members before it.
        /// </summary>
        Undefinite
    }
}
