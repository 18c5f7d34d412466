/*
 * XML-serializable list of token strings, written as a Devices root with one Token element per
 * entry and starting empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("Devices")]
public class DeviceTokenList
{
    private List<string> _tokens;

    public DeviceTokenList() {
        Tokens = new List<string>();
    }

    [XmlElement("Token")]
    public List<string> Tokens {
        get { return _tokens; }
        set { _tokens = value; }
    }
}
